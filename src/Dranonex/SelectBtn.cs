/*
 * A selection button with three states. Assigning status stores the state and applies the matching
 * sprite and collider, and OnTap reports the current state to onTap when one is set.
 */
using UnityEngine;

namespace Dranonex {
    /// <summary>ボタンの状態</summary>
	public class SelectBtn : MonoBehaviour
	{
		public enum STATUS
		{
			/// <summary>無効状態</summary>
			DISABLED,
			/// <summary>選択確定前</summary>
			SELECTABLE,
			/// <summary>選択確定済み</summary>
			SELECTED
		};

		/// <summary>デリゲートコールバック型</summary>
		public delegate void OnTapCallback(STATUS status);

		/// <summary>選択確定デリゲート</summary>
		public OnTapCallback onTap;

		/// <summary>[UISprite]スプライト</summary>
		[SerializeField]
		private UISprite sprite;

		/// <summary>[BoxCollider]ボタンのコライダー</summary>
		[SerializeField]
		private BoxCollider collider;

		/// <summary> ボタンの状態</summary>
		private STATUS sts;

		/// <summary>[プロパティ]</summary>
		public STATUS status
		{
			get
			{
				return sts;
			}
			set
			{
				sts = value;
				// Only SELECTED turns the collider off. DISABLED keeps it on like SELECTABLE, so a
				// disabled-looking button still receives taps.
				switch (sts)
				{
					case STATUS.DISABLED:
						sprite.spriteName = "select_disable";
						collider.enabled = true;
						break;
					case STATUS.SELECTABLE:
						sprite.spriteName = "select_off";
						collider.enabled = true;
						break;
					case STATUS.SELECTED:
						sprite.spriteName = "select_on";
						collider.enabled = false;
						break;
				}
			}
		}

		/// <summary>タップイベント::メソッドでのハンドラバインド</summary>
		public void OnTap()
		{
			// The handler is given the current status, so it decides what a tap in each state
			// means.
			if (onTap != null) onTap(status);
		}
	}
}
