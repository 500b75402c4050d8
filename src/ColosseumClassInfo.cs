using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The colosseum top's class panel: the tower of the player's group, its floor (five classes a
/// tower) and the points gained towards the next class.
/// </summary>
public class ColosseumClassInfo : MonoBehaviour
{
	[SerializeField] private UISprite classSprite;
	[SerializeField] private UISprite towerSprite;
	[SerializeField] private UILabel groupLabel;
	[SerializeField] private UILabel classLabel;
	[SerializeField] private UILabel pointLabel;
	[SerializeField] private UISlider pointGauge;
	[SerializeField] private List<UISprite> floor = new List<UISprite>();

	public void Init(ColosseumData.MyData data)
	{
		string group = data.group_name;
		classSprite.spriteName = string.Format("rank_{0}", group);
		towerSprite.spriteName = ColosseumData.TowerNamePlate.SpriteName(group);
		groupLabel.text = Localization.Format("CMN_GROUP_NO_FORMAT", group);
		classLabel.text = data.class_name;
		pointLabel.text = string.Format("{0}/{1}", data.now_pt, data.need_pt);
		pointGauge.value = data.need_pt > 0 ? Mathf.Clamp01((float)data.now_pt / data.need_pt) : 1f;
		// class_id 1032 is the second floor: (1032 - 1) % 5 = 1.
		int current = (data.class_id - 1) % 5;
		for (int i = 0; i < floor.Count; i++)
		{
			floor[i].gameObject.SetActive(i <= current);
			floor[i].spriteName = string.Format("{0}_{1:00}", group, i + 1);
		}
	}
}
