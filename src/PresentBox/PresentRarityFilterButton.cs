/*
 * Filter toggle for one rarity: Init switches it on when its serialized rarity is in the given
 * set, and ChangeActive hides it for one rarity.
 */
namespace PresentBox
{
	using System.Linq;
	using System.Collections.Generic;
	using UnityEngine;

	internal class PresentRarityFilterButton : MonoBehaviour
	{
		[SerializeField] private Definition.CharacterRarity rare;

		private UIToggle toggle = null;
		private BoxCollider col = null;

		internal bool isInited { get; private set; }

		internal bool isSelected { get { return this.toggle.value; } }

		internal Definition.CharacterRarity rarity { get { return this.rare; } }

		internal void Init(IEnumerable<Definition.CharacterRarity> rares)
		{
			if (this.toggle == null) { this.toggle = this.GetComponent<UIToggle>(); }
			if (this.col == null) { this.col = this.GetComponent<BoxCollider>(); }

			// Group 0 keeps this toggle independent, so several rarities can be on at once.
			this.toggle.group = 0;
			this.toggle.Set(rares != null && rares.Any(r => r == this.rare), true);
			// A null set leaves the toggle off and untappable; an empty set leaves it off but
			// tappable.
			this.col.enabled = rares != null;
			this.isInited = true;
		}

		internal void ChangeActive(Definition.CharacterRarity hideRareType)
		{
			gameObject.SetActive(rare != hideRareType);
		}
	}
}
