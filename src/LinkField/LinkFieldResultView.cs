/*
 * Results list for the link field. Init stores the loader, enables the return-to-field button only
 * when insession is 1, parses result into LinkFieldResult entries and then sets isInited. Show
 * activates the view and builds the scroll view, and each row is bound with its result and the two
 * click delegates that the owner has set. The field button hides this view and shows the main
 * view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LinkField
{
	public class LinkFieldResultView : MonoBehaviour
	{
		// メインView
		[SerializeField]
		private LinkFieldMainView mainView;
		// ベースになるScrollView
		[SerializeField]
		private UIScrollView scrollView;
		// LinkFieldResult一覧のリスト
		[SerializeField]
		private GameObject prefab;
		// フィールドの途中で、フィールド画面に戻るボタン。
		[SerializeField]
		private Commons.LongTap gotoFieldButton;

		private AssetBundleLoader loader;

		internal bool isInited
		{
			get;
			private set;
		}

		private List<LinkFieldResult> resultDataList = new List<LinkFieldResult>();

		internal LinkFieldResultPrefab.OnClickResultRankingButton onClickResultRankingButton;
		internal LinkFieldGuildPrefab.OnTapDelegate onClickGuildPrefab;

		/// <summary>
		/// LinkFieldResultListデータの初期化処理
		/// </summary>
		internal void Init(AssetBundleLoader loader, IDictionary<string, object> dict)
		{
			this.loader = loader;

			object o;
			// Any value other than 1 disables the button, and a missing key leaves it as it was.
			if (dict.TryGetValue("insession", out o)) gotoFieldButton.isEnabled = int.Parse(o.ToString()) == 1;

			if (dict.TryGetValue("result", out o))
			{
				// Without a result key the list keeps its previous contents, which are empty on
				// the first Init.
				resultDataList = (o as object[])
					.Select(o2 => new LinkFieldResult(o2 as IDictionary<string, object>))
					.ToList();
			}
			isInited = true;
		}

		/// <summary>
		/// スクロールビューの要素生成用コールバック
		/// </summary>
		private void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var item = obj.GetComponent<LinkFieldResultPrefab>();
			// The delegates are read when a row is bound, so they must be assigned before Show
			// builds the list.
			item.Init(resultDataList[realIdx], onClickResultRankingButton, onClickGuildPrefab);
		}

		/// <summary>
		/// 表示処理
		/// </summary>
		public void Show()
		{
			gameObject.SetActive(true);
			Commons.ScrollViewUtility.SetScrollView(scrollView, prefab, resultDataList, OnInitializeItem, 7);
		}

		/// <summary>
		/// 表示を閉じる
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// リンクフィールド画面に移動する
		/// </summary>
		public void OnClickFieldButton()
		{
			// 移動
			Hide();
			
			mainView.Show();
		}
	}
}
