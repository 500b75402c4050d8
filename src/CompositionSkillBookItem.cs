// Written for area 9 (composition): CompositionSkillBookItem, one skill book row in the skill book confirm popup.
using UnityEngine;

public class CompositionSkillBookItem : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel skillLabel;

	public CharacterIconAsset asset;

	CompositionData.SkillBookInfo _data;
	// Shows the book's name and the skill it holds.
	public CompositionData.SkillBookInfo data
	{
		get { return _data; }
		set
		{
			_data = value;
			if (nameLabel != null) nameLabel.text = value != null ? value.name : string.Empty;
			if (skillLabel != null) skillLabel.text = (value != null && value.master != null) ? value.master.name : string.Empty;
		}
	}
}
