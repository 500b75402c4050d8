using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The weekly login bonus scene, added over My Page with home/'s "weeklogin" dictionary: the revolver spins over the
/// week's slots and stops on the one won (index), then the result popup shows it; when it closes the scene goes and
/// My Page goes on with its login chain (OnCloseWeeklyBonus).
/// </summary>
public class WeeklyBonus : MonoBehaviour
{
	/// <summary>The week's bonus as home/ sends it.</summary>
	public class WeeklyBonusData
	{
		public List<string> slots = new List<string>();
		public int index;
		public string banner_url = string.Empty;
		public bool is_event;
		public string ev_banner_url = string.Empty;
		public WeeklyBonusResult.Data result;

		public WeeklyBonusData(IDictionary<string, object> data)
		{
			object o;
			if (data.TryGetValue("slots", out o) && o is object[])
			{
				foreach (object s in (object[])o) slots.Add(s == null ? null : s.ToString());
			}
			if (data.TryGetValue("index", out o)) index = int.Parse(o.ToString());
			if (data.TryGetValue("banner_url", out o) && o != null) banner_url = o.ToString();
			if (data.TryGetValue("is_event", out o)) is_event = int.Parse(o.ToString()) != 0;
			if (data.TryGetValue("ev_banner_url", out o) && o != null) ev_banner_url = o.ToString();
			data.TryGetValue("result", out o);
			result = new WeeklyBonusResult.Data(o as IDictionary<string, object>);
		}
	}

	[SerializeField]
	private WeeklyBonusRevolver revolver;

	private void OnStartScene(object param)
	{
		IDictionary<string, object> data = param as IDictionary<string, object>;
		if (data == null)
		{
			OnFinished();
			return;
		}
		EventDelegate.Set(revolver.loader.onLoad, revolver.OnLoadAsset);
		revolver.Show(OnFinished, new WeeklyBonusData(data));
	}

	private void OnFinished()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.WeeklyBonus);
		MyPage myPage = FindObjectOfType<MyPage>();
		if (myPage != null) myPage.SendMessage("OnCloseWeeklyBonus", SendMessageOptions.DontRequireReceiver);
	}
}
