using UnityEngine;

/// <summary>One tag of a skill (its name on a button) in the skill's detail.</summary>
public class SkillInfoTagButton : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;

	private MasterData.SkillTag tag;

	public MasterData.SkillTag data { get { return tag; } }

	public void Init(MasterData.SkillTag tag)
	{
		this.tag = tag;
		if (nameLabel != null) nameLabel.text = tag != null ? tag.name : string.Empty;
	}
}
