/*
 * Loads the protect event history from the server when OnStartScene runs and shows it in two
 * panels: a scrolling list of per-day results and, after a day's detail button, a list of that
 * day's wave results. The response's history array is parsed into DateResultData records, each
 * holding its WaveResultData entries, and handed to DateResultView with ShowTimeResultView as the
 * detail callback. Only one panel is visible at a time; the buttons swap them or remove the scene.
 */
using Commons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ProtectEvent
{
	public class ProtectHistory : MonoBehaviour
	{
		/// <summary>
		/// Values are cast straight from the server's success field.
		/// </summary>
		internal enum RESULT
		{
			FAILURE = 0,
			SUCCESS = 1,
			UNDECIDED = 2
		}

		[SerializeField]
		private GameObject main;

		[SerializeField]
		private DateResultView dateResultView;

		[SerializeField]
		private WaveResultView waveResultView;

		private void Awake()
		{
			// Everything starts hidden so nothing shows before the response arrives.
			this.main.SetActive(false);
			this.dateResultView.Hide();
			this.waveResultView.Hide();
		}

		private void OnStartScene(object param)
		{
			var service = new ProtocolService.DefaultService();
			service.url = "home/protect/history/";
			service.onRecieveResponse += (response) =>
			{
				var dict = response.responseObject.param;

				object obj;
				// Without a history key the day list keeps its previous contents, which are empty
				// on first load, but the panel is still shown.
				if (dict.TryGetValue("history", out obj))
				{
					this.dateResultView.Init(
						(obj as object[]).Select(o => new DateResultData(o as IDictionary<string, object>)),
						(data) => this.ShowTimeResultView(data)
					);
				}

				this.main.SetActive(true);
				this.dateResultView.Show();

				// The loading overlay opened below is closed here once the response is handled.
				MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			};

			service.isLoading = false;

			ProtocolManager.Request(service);

			// Shown after the request is queued; only the response handler hides it.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}

		private void ShowTimeResultView(DateResultData data)
		{
			this.dateResultView.Hide();
			this.waveResultView.Show(data);
		}

		public void OnTapCloseButton()
		{
			// Closing removes the whole scene rather than just hiding panels.
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.ProtectHistory);
		}

		public void OnTapReturnDateViewButton()
		{
			this.dateResultView.Show();
			this.waveResultView.Hide();
		}

		internal class DateResultData
		{
			internal string dateText;
			internal RESULT result;
			internal int maxHp;
			internal int finishedHp;
			internal List<WaveResultData> waveDataList = new List<WaveResultData>();

			/// <summary>
			/// Each key is optional; a missing one leaves the field at its default, so result stays
			/// FAILURE and numbers stay 0.
			/// </summary>
			internal DateResultData(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("day", out obj))
				{
					this.dateText = obj.ToString();
				}
				if (data.TryGetValue("success", out obj))
				{
					// Cast without range checks, so a value outside 0 to 2 becomes an unnamed
					// RESULT.
					this.result = (RESULT)int.Parse(obj.ToString());
				}
				if (data.TryGetValue("mhp", out obj))
				{
					this.maxHp = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("hp", out obj))
				{
					this.finishedHp = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("waves", out obj))
				{
					this.waveDataList.Clear();
					// Expects waves to be an array of dictionaries, one per wave.
					this.waveDataList.AddRange((obj as object[]).Select(o => new WaveResultData(o as IDictionary<string, object>)));
				}
			}
		}

		internal class WaveResultData
		{
			internal RESULT result;
			internal string periodText;
			internal string scoreName;
			internal int score;
			internal string totalName;
			internal int total;

			internal WaveResultData(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("success", out obj))
				{
					this.result = (RESULT)int.Parse(obj.ToString());
				}
				if (data.TryGetValue("period", out obj))
				{
					this.periodText = obj.ToString();
				}
				if (data.TryGetValue("scorename", out obj))
				{
					this.scoreName = obj.ToString();
				}
				if (data.TryGetValue("score", out obj))
				{
					this.score = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("totalname", out obj))
				{
					this.totalName = obj.ToString();
				}
				if (data.TryGetValue("total", out obj))
				{
					this.total = int.Parse(obj.ToString());
				}
			}
		}

		[System.Serializable]
		private class DateResultView
		{
			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private UIScrollView scrollView;

			[SerializeField]
			private GameObject prefab;

			private List<DateResultData> resultDataList = new List<DateResultData>();

			private System.Action<DateResultData> detailButtonCallback;

			internal void Init(IEnumerable<DateResultData> data, System.Action<DateResultData> detailButtonCallback)
			{
				this.resultDataList.Clear();
				this.resultDataList.AddRange(data);

				this.detailButtonCallback = detailButtonCallback;
			}

			internal void Show()
			{
				this.baseObject.SetActive(true);
				// Rows are filled lazily through OnInitializeItem, indexed by realIndex into
				// resultDataList.
				ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, this.resultDataList, this.OnInitializeItem, 10);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
			{
				obj.GetComponent<ProtectHistoryDatePrefab>().Init(this.resultDataList[realIndex], this.detailButtonCallback);
			}
		}

		[System.Serializable]
		private class WaveResultView
		{
			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private ProtectHistoryDatePrefab headerViewer;

			[SerializeField]
			private UIScrollView scrollView;

			[SerializeField]
			private GameObject prefab;

			private DateResultData data;

			internal void Show(DateResultData data)
			{
				this.data = data;
				this.baseObject.SetActive(true);
				// The header reuses the day row component for the chosen day, with a null detail
				// callback.
				this.headerViewer.Init(data, null);
				ScrollViewUtility.SetScrollView(this.scrollView, this.prefab, data.waveDataList, this.OnInitializeItem, 10);
			}

			internal void Hide()
			{
				this.baseObject.SetActive(false);
			}

			private void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
			{
				// Reads the data stored by Show, so rows are only valid after Show has run.
				obj.GetComponent<ProtectHistoryWavePrefab>().Init(this.data.waveDataList[realIndex]);
			}
		}
	}
}
