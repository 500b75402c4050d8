/*
 * Shows received presents in a recycling scroll list. OnReceiveHistory appends entries parsed from
 * the response's histories array. OnLoadHistoryAsset sets the index range and creates up to
 * numCacheItem rows. As the list scrolls, the scroll content calls OnInitializeItem to refill a
 * row with the entry at its real index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PresentBox
{
	/// <summary>プレゼントBOX履歴の表示を切り替える</summary>
	public class PresentHistory : MonoBehaviour
	{
		/// <summary>親</summary> 
		public Present parent;
		/// <summary>スクロールビュー</summary> 
		[SerializeField] private UIScrollView scrollView;
		/// <summary>スクロール子アイテム</summary> 
		[SerializeField] private GameObject itemPrefab;
		/// <summary>子要素本体</summary> 
		[SerializeField] private UITable itemTable;
		/// <summary>最大で出すアイテムの数</summary> 
		[SerializeField] private int numCacheItem = 12;
		/// <summary>アイテム要素</summary> 
		private List<PresentData.Item> histories = new List<PresentData.Item>();

		/// <summary>アニメS</summary> 
		public TweenPosition Tween { get { return GetComponent<TweenPosition>(); } }

		/// <summary>始まりにあったリストを削除、履歴情報も削除</summary>
		public void ClearAll()
		{
			// ここで中身をresetする。
			var posRest = scrollView.GetComponent<UIScrollContent>();
			posRest.ResetAll();

			// OnReceiveHistory only appends, so without this the next fetch would pile onto the
			// old entries.
			histories.Clear();
		}

		public void OnReceiveHistory(ProtocolService.ProtocolServiceBase service)
		{
			var loaders = parent.GetLoaders();
			IDictionary<string, object> param = service.responseObject.param;
			object obj;
			if(param.TryGetValue("histories", out obj))
			{
				foreach(var history in obj as object[])
				{
					histories.Add(new PresentData.Item( loaders, history as IDictionary<string, object>));
				}
			}
		}

		public void OnLoadHistoryAsset()
		{
			var posList = scrollView.GetComponent<UIScrollContent>();
			posList.onInitializeItem = OnInitializeItem;
			posList.minIndex = 0;
			// With no histories, maxIndex becomes -1 and the loop below creates no rows.
			posList.maxIndex = histories.Count - 1;

			// For example, 30 entries with numCacheItem 12 create 12 rows, which are reused for
			// all 30 as the list scrolls.
			int count = System.Math.Min(histories.Count, numCacheItem);

			for(int i = 0; i < count; i++)
			{
				var obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				// The first rows get real indices 0 to count-1; OnInitializeItem ignores the wrap
				// index.
				OnInitializeItem(obj, 0, i);
			}
		}

		/// <summary>Initialize</summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var item = histories[realIdx];
			var controller = obj.GetComponent<PresentItem>();
			if(controller != null)
			{
				controller.Init(parent.GetLoaders(), PresentItem.MODE.HISTORY, item, false);
			}
		}

		public void OnReady()
		{
			var posList = scrollView.GetComponent<UIScrollContent>();
			// Rows are reordered by scroll position before the view returns to its start.
			posList.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
		}

		public void OnClickCancel()
		{
			var id = this.gameObject.GetComponent<SceneRoot>().sceneId;
			MonoSingleton<SceneManager>.instance.RemoveScene(id);
		}
	}
}
