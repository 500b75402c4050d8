using System.Collections.Generic;
using UnityEngine;

namespace RateBattle
{
	/// <summary>
	/// The player's rate battle record: asks "rate/record/" and shows battles, wins, losses, the
	/// win rate, the best rate and the longest winning streak.
	/// </summary>
	public class RateBattleRecordDetail : MonoBehaviour
	{
		[SerializeField] private UILabel battleLabel;
		[SerializeField] private UILabel winLabel;
		[SerializeField] private UILabel loseLabel;
		[SerializeField] private UILabel winRateLabel;
		[SerializeField] private UILabel maxRateLabel;
		[SerializeField] private UILabel maxSwinsLabel;

		public void Show()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "rate/record/";
			service.onRecieveResponse += OnReceiveRecord;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveRecord(ProtocolService.ProtocolServiceBase service)
		{
			var p = service.responseObject.param;
			int win = Int(p, "win");
			int lose = Int(p, "lose");
			int total = win + lose;
			battleLabel.text = total.ToString();
			winLabel.text = win.ToString();
			loseLabel.text = lose.ToString();
			// No battle yet shows "--" rather than a rate of 0%.
			winRateLabel.text = total > 0 ? string.Format("{0:0.0}%", win * 100f / total) : "--";
			maxRateLabel.text = Int(p, "max_rate") > 0 ? Int(p, "max_rate").ToString() : "--";
			maxSwinsLabel.text = Int(p, "max_swins").ToString();
			MonoSingleton<SceneManager>.instance.HideLoading();
			gameObject.SetActive(true);
		}

		private static int Int(IDictionary<string, object> p, string key)
		{
			object v;
			return p.TryGetValue(key, out v) && v != null ? int.Parse(v.ToString()) : 0;
		}

		public void OnPressClose()
		{
			gameObject.SetActive(false);
		}
	}
}
