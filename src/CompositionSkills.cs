// Written for area 9 (composition): CompositionSkills, one skill slot of a material card in the material select result.
using UnityEngine;

public class CompositionSkills : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;

	MasterData.Skill2 _data;
	// An empty slot (null) hides itself; otherwise it shows the skill's name.
	public MasterData.Skill2 data
	{
		get { return _data; }
		set
		{
			_data = value;
			if (nameLabel != null) nameLabel.text = value != null ? value.name : string.Empty;
			gameObject.SetActive(value != null);
		}
	}
}
