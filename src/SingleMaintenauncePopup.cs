using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup telling that one feature (a gacha, the currency shop) is under maintenance. Show reads the
/// answer's "mainte" map: mainte_title, mainte_desc, and, when mainte_notime_flg is 0, the period
/// mainte_start / mainte_end as {year, month, day, hour, minute}.
/// </summary>
public class SingleMaintenauncePopup : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descLabel;
	[SerializeField] private UILabel timeLabel;

	public void Show(IDictionary<string, object> mainte)
	{
		object val;
		mainte = mainte ?? new Dictionary<string, object>();
		titleLabel.text = mainte.TryGetValue("mainte_title", out val) ? val.ToString() : string.Empty;
		descLabel.text = mainte.TryGetValue("mainte_desc", out val) ? val.ToString() : string.Empty;
		bool timed = mainte.TryGetValue("mainte_notime_flg", out val) && int.Parse(val.ToString()) == 0;
		timeLabel.gameObject.SetActive(timed);
		if (timed)
		{
			timeLabel.text = Period(mainte, "mainte_start") + " - " + Period(mainte, "mainte_end");
		}
		gameObject.SetActive(true);
	}

	private static string Period(IDictionary<string, object> mainte, string key)
	{
		object val;
		var t = mainte.TryGetValue(key, out val) ? val as object[] : null;
		return t != null && t.Length >= 5 ? string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}", t) : string.Empty;
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
	}
}
