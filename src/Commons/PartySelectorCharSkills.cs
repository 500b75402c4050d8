/*
 * Relays taps on a character's skill area to the handlers given to SetTapHandler. A release or a
 * long tap goes to the skill handler, and an ability tap goes to the ability handler.
 */
using UnityEngine;

namespace Commons
{
	public class PartySelectorCharSkills : MonoBehaviour
	{
		public delegate void OnTapCallback(bool isDown, PartySelector.Data.Char data);

		public BoxCollider collider;

		OnTapCallback onTap;

		OnTapCallback onAbilityTap;

		// いじる用.
		PartySelector.Data.Char data;

		void Awake()
		{
			
		}

		public void SetTapHandler( OnTapCallback tap, OnTapCallback abilityTap, PartySelector.Data.Char data = null )
		{
			this.onTap = tap;
			this.onAbilityTap = abilityTap;
			this.data = data;
		}

		private void OnPress( bool isDown )
		{
			// Only the release fires onTap, with isDown false. A long tap passes true instead.
			if (onTap != null && !isDown)
			{
				onTap(isDown, data);
			}
		}

		public void OnLongTap()
		{
			// スキル詳細表示.
			if (onTap != null)
			{
				onTap(true, data);
			}
		}

		public void OnAbilityTap()
		{
			// アビリティ変更.
			if (onAbilityTap != null && data != null)
			{
				onAbilityTap(true, data);
			}
		}
	}
}
