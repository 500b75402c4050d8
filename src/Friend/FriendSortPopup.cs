/*
 * Shows a sort popup for the friend list. Init stores the callback, sets the order toggles and
 * sort-type buttons from the current settings, shows the popup and lays out the button table.
 * OnClickOk reads the active toggle of each group and passes both values to the callback before
 * hiding the popup. Init must run before OnClickOk so the toggles and callback are set up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Friend
{
	// 友達一覧画面のソートボタンを押したときに出現するポップアップ
	class FriendSortPopup: MonoBehaviour
	{
		/// <summary>
		/// OnClickOk finds the chosen order by this group number, so it must match the number each
		/// order button gets in Init.
		/// </summary>
		private const int ORDER_GROUP = 1;	// ソート方法のグループ番号
		private const int TYPE_GROUP = 2;	// ソート順のグループ番号

		// ソートの種類
		public enum SORT_TYPE
		{
			NONE = 0,		// 自分がログイン中なら自分を、それ以外は「申請中」なら先頭、そうでなければランク順
			RECORD_DATE,	// 記録日
			USER_RANK,		// Myアートランク
			LAST_LOGIN,		// 最終ログイン日
			USER_CREATED	// ユーザー登録日
		};

		[SerializeField]
		private List<Commons.SortOrderButton> orderBtns = new List<Commons.SortOrderButton>();	// 昇順・降順の各ボタン
		[SerializeField]
		private List<FriendSortType> sortBtns = new List<FriendSortType>();	// ソートの種類の各ボタン

		[SerializeField]
		private UITable sortTypeButtonTable;	// ソートの種類ボタンのテーブルUI

        private Action<Commons.SortOrderButton.ORDER, FriendSortPopup.SORT_TYPE> onFinish;   // 決定ボタン押下時のコールバック

		// ポップアップの初期化
		internal void Init(Commons.SortOrderButton.ORDER order, FriendSortPopup.SORT_TYPE sort, bool isNotYetFriend, Action<Commons.SortOrderButton.ORDER, FriendSortPopup.SORT_TYPE> onFinish)
		{
            this.onFinish = onFinish;

			foreach(var btn in orderBtns)
			{
				// 現在のソート順を渡す
				btn.Init(ORDER_GROUP, order);
			}

			foreach(var btn in sortBtns)
			{
				btn.Set(sort, isNotYetFriend);
			}

			this.gameObject.SetActive(true);

			// Laid out after the popup is activated and every button is set, so the table matches
			// their current state.
			this.sortTypeButtonTable.Reposition();
		}

		// 「決定」ボタンを押したときの処理
		public void OnClickOk()
		{
			// 昇順か降順か
			Commons.SortOrderButton.ORDER order = UIToggle.GetActiveToggle(ORDER_GROUP).GetComponent<Commons.SortOrderButton>().Value;

			// ソートの種類
			SORT_TYPE sortType = UIToggle.GetActiveToggle( TYPE_GROUP).GetComponent<FriendSortType>().type ;

			// 決定ボタンのコールバック
			if (this.onFinish != null)
			{
				this.onFinish(order, sortType);
			}

			// The popup hides whether or not a callback was given.
			this.OnClose();
		}

        // ポップアップを非表示にする
        public void OnClose()
        {
            this.gameObject.SetActive(false);
        }
	}
}
