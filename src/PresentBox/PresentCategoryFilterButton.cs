using UnityEngine;

namespace PresentBox
{
	/// <summary>プレゼントボックス カテゴリーフィルター ボタン</summary>
	internal class PresentCategoryFilterButton : MonoBehaviour
	{
		/// <summary>カテゴリー</summary> 
		internal enum CATEGORY
		{
			/// <summary>全て</summary> 
			ALL = 0,
			/// <summary>キャラクター</summary> 
			CHARACTER = 1,
			/// <summary>ブック</summary> 
			BOOK = 2,
			/// <summary>装備</summary> 
			ACCESSORY = 3,
			/// <summary>アイテム</summary> 
			ITEM = 4,
			/// <summary>その他</summary> 
			OTHER = 6,
			/// <summary>空（フィルター適用なし）</summary> 
			NONE = 10000,
		}

		/// <summary>カテゴリー</summary> 
		[SerializeField] private CATEGORY _value;
		/// <summary>トグル</summary> 
		[SerializeField] private UIToggle toggle;

		/// <summary>カテゴリー</summary> 
		internal CATEGORY Value { get { return _value; } private set { _value = value; } }

		#region 公開メソッド
		/// <summary>初期化</summary>
		/// <param name="group">ソートボタンの group に設定する番号</param>
		/// <param name="filter">ソートフィルターの情報</param>
		internal void Init(int group, CATEGORY filter)
		{
			// Sharing one group makes the category buttons mutually exclusive.
			toggle.group = group;
			// NONE matches no button unless one is configured with it, leaving every toggle off.
			toggle.Set(filter == Value, true);
		}
		#endregion
	}
}
