using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Area 14 (colosseum, rate battles, rankings): the rules the colosseum's jobs rest on.</summary>
[Collection("Engine")]
public class Area14Tests
{
	/// <summary>A component as a prefab holds it: its null serialized Component/GameObject fields get child objects.</summary>
	static T Make<T>() where T : Component
	{
		EngineHost.ResetAll();
		var c = new GameObject(typeof(T).Name).AddComponent<T>();
		for (var t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null) continue;
				var child = new GameObject(f.Name);
				child.transform.parent = c.transform;
				if (f.FieldType == typeof(GameObject)) f.SetValue(c, child);
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, child.AddComponent(f.FieldType));
			}
		}
		return c;
	}

	[Fact]
	public void BattleConfirmCountsBattlesUpToTicketsAndEnergy()
	{
		var popup = Make<ColosseumBattleConfirm>();
		object answer = null;
		popup.Show(true, 1, 1, 2, "use tickets", r => answer = r);
		for (int i = 0; i < 5; i++) popup.OnClickPlus();
		Assert.Equal(3, popup.useTotal);
		popup.OnClickMinus();
		popup.OnClickYes();
		Assert.Equal("yes", answer);
		Assert.Equal(2, popup.useTotal);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void BattleConfirmRefusesWithoutTicket()
	{
		var popup = Make<ColosseumBattleConfirm>();
		object answer = null;
		popup.Show(false, 1, 0, null, r => answer = r);
		popup.OnClickYes();
		Assert.Null(answer);
		Assert.True(popup.gameObject.activeSelf);
		popup.OnClickNo();
		Assert.Equal("no", answer);
	}

	[Fact]
	public void PagerPopupClosesWithTheChosenPage()
	{
		var pager = Make<CommonPagerPopup>();
		var prefab = new GameObject("row");
		prefab.AddComponent<UILabel>();
		typeof(CommonPagerPopup).GetField("itemPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pager, prefab);
		object chosen = "none";
		pager.Show(new List<string> { "1-100", "101-200" }, r => chosen = r);
		pager.Select("301-400");
		Assert.Equal("none", chosen);
		pager.Select("101-200");
		Assert.Equal("101-200", chosen);
	}
}
