/*
 * Shows one evolution recipe: two base skills, the result skill and the success rate as a
 * percentage, for example "30%". Taps on any of the three go to onSelect. A base skill with the
 * same id as the skill whose detail is open gets its collider disabled, so it cannot be tapped.
 * The base skills in data must be non-null, since their ids are read.
 */
using UnityEngine;

public class SkillEvoInfo : MonoBehaviour
{
	public SkillInfo.OnClickCallback onSelect;
	[SerializeField] private SkillInfo base1;
	[SerializeField] private SkillInfo base2;
	[SerializeField] private SkillInfo result;
	[SerializeField] private UILabel rate;

	public void Init(SkillDetailData.EvoInfo data, int detailId)
	{
		base1.Init(data.base1);
		base1.onClick = OnTap;

		base2.Init(data.base2);
		base2.onClick = OnTap;

		result.Init(data.result);
		result.onClick = OnTap;

		rate.text = data.rate.ToString() + "%";

		if (data.base1.id == detailId)
		{
			base1.gameObject.GetComponent<BoxCollider>().enabled = false;
		}

		if (data.base2.id == detailId)
		{
			base2.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}

	private void OnTap(SkillInfo skill)
	{
		if (onSelect != null)
		{
			onSelect(skill);
		}
	}
}
