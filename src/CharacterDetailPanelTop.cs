/*
 * Fills the top panel's skill plates from the recommended skills in order and shows the first
 * one's description.
 */
using System.Collections.Generic;

public class CharacterDetailPanelTop : CharacterDetailPanel
{
	public List<CharacterDetailPlate> plates;

	public UILabel descLabel;

	public override void OnActive()
	{
		for (int i = 0; i < plates.Count; i++)
		{
			if (i < base.detailData.recommends.Count)
			{
				plates[i].skill = base.detailData.recommends[i].master;
				// Only the first recommendation sets the description, and a missing master gives
				// empty text. With no recommendations, the label is left unchanged.
				if (i == 0)
				{
					descLabel.text = ((base.detailData.recommends[i].master != null) ? base.detailData.recommends[i].master.GetInfoStringForDetail() : string.Empty);
				}
			}
			else
			{
				// Plates beyond the number of recommendations are cleared.
				plates[i].skill = null;
			}
		}
	}
}
