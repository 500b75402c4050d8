/*
 * A popup base that stores its sort direction, sort order and filter per scene in PlayerPrefs, and
 * turns a filter into short display text. Subclasses can override prefix to keep separate settings
 * for popups that share an object name. LoadSortParam and SaveSortParam read and write the three
 * public fields under the same keys.
 */
using UnityEngine;

public class TitlePopup : UIPopup
{
	public virtual void OnTitleDataUpdate()
	{
	}

	public virtual string prefix
	{
		get
		{
			return string.Empty;
		}
	}

	private string dirKey
	{
		get
		{
			// Keys join the scene id, the object name and the prefix. The same popup in different
			// scenes therefore keeps separate settings.
			return string.Format("{0}:{1}{2}:Dir", base.GetComponentInParent<SceneRoot>().sceneId.ToString(), base.name, this.prefix);
		}
	}

	private string sortKey
	{
		get
		{
			return string.Format("{0}:{1}{2}:Sort", base.GetComponentInParent<SceneRoot>().sceneId.ToString(), base.name, this.prefix);
		}
	}

	private string filterKey
	{
		get
		{
			return string.Format("{0}:{1}{2}:Filter", base.GetComponentInParent<SceneRoot>().sceneId.ToString(), base.name, this.prefix);
		}
	}

	public void LoadSortParam()
	{
		this.sortDir = (TitleData.SORTDIR)PlayerPrefs.GetInt(this.dirKey, 0);
		this.sortParam = (TitleData.SORT)PlayerPrefs.GetInt(this.sortKey, 0);
		// With nothing stored, direction and sort fall back to 0 and the filter to 7.
		this.filterParam = (TitleData.TYPE)PlayerPrefs.GetInt(this.filterKey, 7);
	}

	public void SaveSortParam()
	{
		PlayerPrefs.SetInt(this.dirKey, (int)this.sortDir);
		PlayerPrefs.SetInt(this.sortKey, (int)this.sortParam);
		PlayerPrefs.SetInt(this.filterKey, (int)this.filterParam);
	}

	public string GetFilterString(TitleData.TYPE param)
	{
		// The flags are counted first so the labels can be shortened when all three are set.
		int num = 0;
		if ((param & TitleData.TYPE.FRONT) != TitleData.TYPE.NONE)
		{
			num++;
		}
		if ((param & TitleData.TYPE.BACK) != TitleData.TYPE.NONE)
		{
			num++;
		}
		if ((param & TitleData.TYPE.FIX) != TitleData.TYPE.NONE)
		{
			num++;
		}
		string text = string.Empty;
		if ((param & TitleData.TYPE.FRONT) != TitleData.TYPE.NONE)
		{
			// With all three flags the result is "1+2+ALL". FRONT with BACK gives "1st+2nd", and
			// FIX alone gives "ALL".
			text += ((num > 2) ? "1" : "1st");
		}
		if ((param & TitleData.TYPE.BACK) != TitleData.TYPE.NONE)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += "+";
			}
			text += ((num > 2) ? "2" : "2nd");
		}
		if ((param & TitleData.TYPE.FIX) != TitleData.TYPE.NONE)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += "+";
			}
			text += "ALL";
		}
		// When no flag is set the localized nothing text is returned instead of an empty string.
		if (string.IsNullOrEmpty(text))
		{
			text = Localization.Get("UENQ_NOTHING");
		}
		return text;
	}

	[HideInInspector]
	public TitleData.SORTDIR sortDir;

	[HideInInspector]
	public TitleData.SORT sortParam;

	[HideInInspector]
	public TitleData.TYPE filterParam;
}
