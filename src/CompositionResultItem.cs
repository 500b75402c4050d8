using MasterData;
using UnityEngine;

/// <summary>
/// One skill or ability slot of a fusion or rarity-change result: the skill's name and attribute,
/// and a "new" mark when the fusion just taught it. Setting data (a result entry) or master (the
/// skill alone) redraws the slot; null empties it.
/// </summary>
public class CompositionResultItem : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UISprite attrSprite;
	[SerializeField] private GameObject newMark;

	private CompositionData.CompositionExecute.Skill_and_New _data;
	private Skill2 _master;

	public CompositionData.CompositionExecute.Skill_and_New data
	{
		get { return _data; }
		set
		{
			_data = value;
			Draw(value != null ? value.master : null, value != null && value.check);
		}
	}

	public Skill2 master
	{
		get { return _master; }
		set { _data = null; Draw(value, false); }
	}

	void Draw(Skill2 skill, bool isNew)
	{
		_master = skill;
		if (nameLabel != null) nameLabel.text = skill != null ? skill.name : "--";
		if (attrSprite != null)
		{
			attrSprite.gameObject.SetActive(skill != null);
			if (skill != null) attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(skill.attr);
		}
		if (newMark != null) newMark.SetActive(isNew);
	}
}
