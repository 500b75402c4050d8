using System.Collections.Generic;
using UnityEngine;

namespace FreeBattle
{
	/// <summary>One party card of the free battle selector: a character icon per member.</summary>
	public class PartyContainer : MonoBehaviour
	{
		[SerializeField] UIGrid grid;
		// A member icon (CharacterIconBase).
		[SerializeField] GameObject iconPrefab;

		public void Init(List<CharaData> charas, CharacterIconAsset asset)
		{
			NGUITools.DestroyChildren(grid.transform);
			for (int i = 0; i < charas.Count; i++)
			{
				GameObject icon = NGUITools.AddChild(grid.gameObject, iconPrefab);
				icon.name = "Chara" + (i + 1);
				icon.GetComponent<CharacterIconBase>().Init(charas[i], asset);
			}
			grid.Reposition();
		}
	}
}
