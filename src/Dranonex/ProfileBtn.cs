/*
 * A profile button that keeps its on/off state in its collider. Setting enabled swaps the sprite
 * and label colour between the on and off look and switches the collider, and OnTap calls onTap
 * when one is set.
 */
using UnityEngine;

namespace Dranonex
{
	/// <summary>プロフィールボタン</summary>
	public class ProfileBtn : MonoBehaviour
	{
		/// <summary>デリゲートコールバック型</summary>
		public delegate void OnTapCallback();

		/// <summary>プロフィールタップ時のデリゲート</summary>
		public OnTapCallback onTap;

		/// <summary>スプライト</summary>
		[SerializeField]
		private UISprite sprite;

		/// <summary>テキスト</summary>
		[SerializeField]
		private UILabel label;

		/// <summary>コライダー</summary>
		[SerializeField]
		private BoxCollider collider;

		/// <summary>有効</summary>
		public bool enabled
		{
			get
			{
				// This property hides Behaviour.enabled, so it never turns the component itself on
				// or off. Reading it returns only the collider state.
				return collider.enabled;
			}
			set
			{
				// On gives the on sprite with white text and off gives the off sprite with black
				// text. The collider is switched last to match.
				if (value)
				{
					sprite.spriteName = "sinkou_btn_profile_on";
					label.color = Color.white;
				}
				else
				{
					sprite.spriteName = "sinkou_btn_profile_off";
					label.color = Color.black;
				}
				collider.enabled = value;
			}
		}

		/// <summary>プロフィールをタップした際のデリゲートを実行します</summary>
		public void OnTap()
		{
			if (onTap != null)
				onTap();
		}
	}
}
