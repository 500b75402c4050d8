/*
 * Drives one rarity-filter checkbox: Init fetches its toggle and collider once, sets the check
 * state from the given rarities and flags the button ready, after which isSelected and rarity can
 * be read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PresentBox
{
	internal class PresentSkillRarityFilterButton : MonoBehaviour
	{
		[SerializeField] Definition.SkillRarity rare;
		private UIToggle toggle;
		private BoxCollider col;

		internal bool isInited { get; private set; }

		internal bool isSelected { get { return this.toggle.value; } }

		internal Definition.SkillRarity rarity { get { return this.rare; } }

		internal void Init(IEnumerable<Definition.SkillRarity> rares)
		{
			if (this.toggle == null)
			{
				this.toggle = GetComponent<UIToggle>();
			}

			if (this.col == null)
			{
				this.col = GetComponent<BoxCollider>();
			}

			this.toggle.group = 0;
			// Null or empty rarities leave the box unchecked.
			this.toggle.Set(rares != null && rares.Any(r => r == this.rare), true);
			// Tapping is always allowed so the user can change the filter.
			this.col.enabled = true;
			this.isInited = true;
		}
	}
}
