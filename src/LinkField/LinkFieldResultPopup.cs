/*
 * Displays a popup of link-field results fetched from the server, with a per-round MVP ranking
 * view that opens from it. Init stores the loader, requests the result list and calls Show only
 * when the response arrives, so Init must run before anything else. The popup's result list is
 * passed by reference into ResultListView, and that view's rows call MvpMemberView.Show when
 * tapped. MvpMemberView fetches and caches the ranking for one round at a time, waits for
 * character icons to load, then fills its scroll view. The isShowingMVP setter hides whichever
 * view is not in front.
 */
using Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldResultPopup : MonoBehaviour
	{
		#region serialize properties

		[SerializeField]
		private ResultListView resultListView;

		[SerializeField]
		private MvpMemberView mvpMemberView;

		#endregion //serialize prorperties

		#region private object

		private AssetBundleLoader loader;

		/// <summary>
		/// Shared by reference with ResultListView, and each response clears and refills this same
		/// instance, so the list view always reads the current data.
		/// </summary>
		List<LinkFieldResult> resultDataList = new List<LinkFieldResult>();

		#endregion //private object

		#region public object

		internal bool isInited { get; private set; }

		/// <summary>
		/// Write-only, and it only hides: true hides the result list and false hides the MVP view.
		/// The caller's own Show makes the other view visible.
		/// </summary>
		internal bool isShowingMVP
		{
			set
			{
				if (value == true)
				{
					resultListView.Hide();
				}
				else
				{
					mvpMemberView.Hide();
				}
			}
		}

		#endregion //public object

		#region public method

		/// <summary>
		/// The MVP view must get the loader before any row can be tapped, because its icon asset is
		/// built from that loader.
		/// </summary>
		internal void Init(AssetBundleLoader loader)
		{
			this.loader = loader;

			mvpMemberView.Init(loader);

			var service = new ProtocolService.DefaultService();
			service.url = "linkfield/result/";
			service.onRecieveResponse += (response) =>
			{
				var param = response.responseObject.param;

				// Clearing first means a repeated Init replaces the old rows instead of appending
				// to them.
				resultDataList.Clear();
				object results;
				// If "result" is absent the list stays empty and the popup is still shown.
				if (param.TryGetValue("result", out results) == true)
				{
					// Newest round first: rounds 1, 3, 2 become 3, 2, 1.
					resultDataList.AddRange((results as object[])
						.Select((o) =>
						{
							return new LinkFieldResult(o as IDictionary<string, object>);
						})
						.OrderByDescending((r) =>
						{
							return r.round;
						}));
				}

				Show();
			};

			ProtocolManager.Request(service);
		}

		internal void Show()
		{
			gameObject.SetActive(true);

			mvpMemberView.Hide();
			// The view is initialised once with this list and callback, and later Show calls reuse
			// both.
			if (resultListView.isInited == false)
			{
				resultListView.Init(resultDataList, mvpMemberView.Show);
			}
			resultListView.Show();
		}

		internal void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnTapReturnToFirstViewButton()
		{
			Hide();
		}

		/// <summary>
		/// ResultListView.Show sets isShowingMVP to false, which hides the MVP view.
		/// </summary>
		public void OnTapReturnToResultButton()
		{
			resultListView.Show();
		}

		#endregion //public method

		#region private class

		[Serializable]
		private class ResultListView
		{
			#region serialize properties

			[SerializeField]
			private LinkFieldResultPopup parent;

			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private UIScrollView scrollView;

			[SerializeField]
			private GameObject prefab;

			#endregion //serialize prorperties

			#region private object

			/// <summary>
			/// Handed to every row prefab; here it is MvpMemberView.Show.
			/// </summary>
			private Action<LinkFieldResult> showMvpList;

			private List<LinkFieldResult> resultDataList = new List<LinkFieldResult>();

			#endregion //private object

			#region public object

			internal bool isInited { get; private set; }

			#endregion //public object

			#region public method

			internal void Init(List<LinkFieldResult> resultDataList, Action<LinkFieldResult> showMvpList)
			{
				this.resultDataList = resultDataList;
				this.showMvpList = showMvpList;

				isInited = true;
			}

			internal void Show()
			{
				baseObject.SetActive(true);

				// The scroll view is rebuilt from the list on every Show, so rows always reflect
				// the last response.
				ScrollViewUtility.SetScrollView(scrollView, prefab, resultDataList, OnInitializeItem, 7);

				parent.isShowingMVP = false;
			}

			internal void Hide()
			{
				baseObject.SetActive(false);
			}

			#endregion //public method

			#region private method

			private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
			{
				// realIdx indexes the data list, while the row object itself may be reused for
				// other items.
				obj.GetComponent<LinkFieldResultPrefab>().Init(resultDataList[realIdx], showMvpList);
			}

			#endregion //private method
		}

		[Serializable]
		internal class MvpMemberView
		{
			#region serialize properties

			[SerializeField]
			private LinkFieldResultPopup parent;

			[SerializeField]
			private GameObject baseObject;

			[SerializeField]
			private UIScrollView scrollView;

			[SerializeField]
			private GameObject prefab;

			#endregion //serialize prorperties

			#region private object

			private AssetBundleLoader loader;

			private CharacterIconAsset iconAsset;

			/// <summary>
			/// The round last fetched, kept so that reopening the same round skips the request.
			/// </summary>
			private LinkFieldResult oldData;

			private List<MvpData> mvpDataList = new List<MvpData>();

			#endregion //private object

			#region public method

			internal void Init(AssetBundleLoader loader)
			{
				this.loader = loader;
				iconAsset = new CharacterIconAsset(loader);
			}

			internal void Show(LinkFieldResult resultData)
			{
				// Tapping round 5 twice sends one request, and the second tap takes the else
				// branch with the cached mvpDataList.
				if (oldData == null || oldData.round != resultData.round)
				{
					oldData = resultData;
					mvpDataList.Clear();

					var service = new ProtocolService.DefaultService();
					service.url = "linkfield/result/ranking/";
					service.requestObject.param.Add("round", resultData.round);
					service.onRecieveResponse += (response) =>
					{
						var param = response.responseObject.param;
						{
							object breakers;
							// When "breaker" is missing, a placeholder with hasData false keeps
							// the section present. Point getters and sparkers get the same
							// treatment, but "stanner" gets no placeholder.
							if (param.TryGetValue("breaker", out breakers) == true)
							{
								mvpDataList.AddRange((breakers as object[])
									.Select((p) =>
									{
										return new MvpData(MVP_TYPE.BREAKER, p as IDictionary<string, object>, iconAsset);
									}));
							}
							else
							{
								mvpDataList.Add(new MvpData(MVP_TYPE.BREAKER, null, null));
							}
						}
						{
							object pointGetters;
							if (param.TryGetValue("pointgetter", out pointGetters) == true)
							{
								mvpDataList.AddRange((pointGetters as object[])
									.Select((p) =>
									{
										return new MvpData(MVP_TYPE.POINT_GETTER, p as IDictionary<string, object>, iconAsset);
									}));
							}
							else
							{
								mvpDataList.Add(new MvpData(MVP_TYPE.POINT_GETTER, null, null));
							}
						}
						{
							object sparkers;
							if (param.TryGetValue("sparker", out sparkers) == true)
							{
								mvpDataList.AddRange((sparkers as object[])
									.Select((p) =>
									{
										return new MvpData(MVP_TYPE.SPARKER, p as IDictionary<string, object>, iconAsset);
									}));
							}
							else
							{
								mvpDataList.Add(new MvpData(MVP_TYPE.SPARKER, null, null));
							}
						}
						{
							object stunners;
							if (param.TryGetValue("stanner", out stunners) == true)
							{
								mvpDataList.AddRange((stunners as object[])
									.Select((p) =>
									{
										return new MvpData(MVP_TYPE.STUNNED, p as IDictionary<string, object>, iconAsset);
									}));
							}
						}

						// Flags the first entry of each run of the same type. For types B, B, P,
						// S, isFirst is set on entries 0, 2 and 3. Starting from NONE guarantees
						// the first entry is flagged.
						var type = MVP_TYPE.NONE;
						foreach (var mvpData in mvpDataList)
						{
							if (type != mvpData.mvpType)
							{
								mvpData.isFirst = true;
								type = mvpData.mvpType;
							}
						}

						// Display waits until the queued icons have loaded. Clearing onLoad inside
						// the handler stops it from firing on later loads, but it also removes any
						// other delegates registered there.
						loader.onLoad.Add(new EventDelegate(() =>
						{
							loader.onLoad.Clear();

							baseObject.SetActive(true);

							ScrollViewUtility.SetScrollView(scrollView, prefab, mvpDataList, OnInitializeItem, 10);

							parent.isShowingMVP = true;
						}));
						loader.Load(true);
					};

					ProtocolManager.Request(service);
				}
				else
				{
					// The cached path shows the view immediately, with no request and no asset
					// loading.
					baseObject.SetActive(true);

					ScrollViewUtility.SetScrollView(scrollView, prefab, mvpDataList, OnInitializeItem, 7);

					parent.isShowingMVP = true;
				}
			}

			internal void Hide()
			{
				baseObject.SetActive(false);
			}

			#endregion //public method

			#region private method

			private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
			{
				obj.GetComponent<LinkFieldMVPPrefab>().Init(iconAsset, mvpDataList[realIdx]);
			}

			#endregion //private method

			#region class, enum

			/// <summary>
			/// Parses one ranking entry, and missing keys leave their defaults of 0 or null.
			/// Numeric fields go through ToString and Parse, so a non-numeric value throws.
			/// </summary>
			internal class MvpData
			{
				internal MvpData(MVP_TYPE mvpType, IDictionary<string, object> data, CharacterIconAsset iconAsset)
				{
					this.mvpType = mvpType;
					hasData = data != null;

					if (hasData)
					{
						object d;
						if (data.TryGetValue("rank", out d) == true)
						{
							rank = int.Parse(d.ToString());
						}
						if (data.TryGetValue("uid", out d) == true)
						{
							uid = d.ToString();
						}
						if (data.TryGetValue("name", out d) == true)
						{
							name = d.ToString();
						}
						if (data.TryGetValue("title1", out d) == true)
						{
							title1 = int.Parse(d.ToString());
						}
						if (data.TryGetValue("title2", out d) == true)
						{
							title2 = int.Parse(d.ToString());
						}
						if (data.TryGetValue("char", out d) == true)
						{
							charData = new CharacterIconBase.Data(d as IDictionary<string, object>);
						}

						if (data.TryGetValue("val", out d) == true)
						{
							val = long.Parse(d.ToString());
						}

						// A character's icon is queued for the loader only when it has a nonzero
						// mid. Placeholders pass a null iconAsset and queue nothing.
						if (iconAsset != null && charData != null && charData.mid != 0)
						{
							iconAsset.AddLoadMasterId(charData.mid);
						}
					}
				}

				internal MVP_TYPE mvpType { get; private set; }
				/// <summary>
				/// Set by the grouping loop in Show and not by the constructor.
				/// </summary>
				internal bool isFirst;

				internal bool hasData { get; private set; }

				internal int rank { get; private set; }
				internal string uid { get; private set; }
				internal string name { get; private set; }
				internal int title1 { get; private set; }
				internal int title2 { get; private set; }

				internal CharacterIconBase.Data charData { get; private set; }
				internal long val { get; private set; }
			}

			/// <summary>
			/// Entries are added in breaker, point getter, sparker, stunned order. NONE is never
			/// given to an entry and serves as the grouping loop's start value.
			/// </summary>
			internal enum MVP_TYPE
			{
				NONE,
				BREAKER,
				POINT_GETTER,
				SPARKER,
				STUNNED,
			}

			#endregion //class, enum
		}

		#endregion //private class
	}
}
