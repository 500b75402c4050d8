// Written for area 9 (composition): CompositionCharSkillInfo, the skill panel (name, rank, text) of the composition's skill detail rows.
using UnityEngine;

public class CompositionCharSkillInfo : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel rankLabel;
	[SerializeField] UILabel infoLabel;

	public MasterData.Skill2 master { get; private set; }

	public void Init(MasterData.Skill2 master)
	{
		this.master = master;
		if (nameLabel != null) nameLabel.text = master != null ? master.name : string.Empty;
		if (rankLabel != null) rankLabel.text = master != null ? master.rank.ToString() : string.Empty;
		if (infoLabel != null) infoLabel.text = master != null ? master.GetInfoStringForDetail() : string.Empty;
	}
}
