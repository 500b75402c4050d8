using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the mission list: the mission's name, progress and rate, and its "got" mark. A row of a survey mission
/// (enqueteid set) not yet done opens the survey (UserEnquete) when tapped; the survey marks it done when answered.
/// </summary>
public class MissionListItem : MonoBehaviour
{
	public class Data
	{
		public string name = string.Empty;
		public int enqueteid;
		public bool get_flg;
		public int rate;
		public string progress = string.Empty;

		public Data(IDictionary<string, object> data)
		{
			object o;
			if (data.TryGetValue("name", out o)) name = o.ToString();
			if (data.TryGetValue("enqueteid", out o)) enqueteid = int.Parse(o.ToString());
			if (data.TryGetValue("get_flg", out o)) get_flg = int.Parse(o.ToString()) != 0;
			if (data.TryGetValue("rate", out o)) rate = int.Parse(o.ToString());
			if (data.TryGetValue("progress", out o)) progress = o.ToString();
		}
	}

	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel progressLabel;
	[SerializeField]
	private UILabel rateLabel;
	[SerializeField]
	private GameObject getMark;

	public Data data;

	public void Init(Data data)
	{
		this.data = data;
		Reload();
	}

	/// <summary>Redraws the row from its data.</summary>
	public void Reload()
	{
		nameLabel.text = data.name;
		progressLabel.text = data.progress;
		rateLabel.text = data.rate + "%";
		getMark.SetActive(data.get_flg);
	}

	public void OnClick()
	{
		if (data == null || data.get_flg || data.enqueteid == 0) return;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.UserEnquete, new UserEnquete.UserEnquete.BootParam(this));
	}
}
