using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Area 12 (guilds): the rules the guild jobs rest on.</summary>
[Collection("game")]
public class Area12Tests
{
	[Fact]
	public void PolicyTextsMapBackToTheirValues()
	{
		var policy = new GuildData.GuildPolicyData { policyParam = 1, policyBattle = 2, policyTension = 0, policyChat = 2 };
		Assert.Equal(GuildData.GuildPolicyData.policyBattleText[2].ToString(), policy.GetPolicyBattleText());
		// The text a drop-down list shows is sent back as its index.
		Assert.Equal(1, policy.GetPolicyTensValue(GuildData.GuildPolicyData.policyTensText[1].ToString()));
		// A text that is no policy keeps the guild's current value.
		Assert.Equal(2, policy.GetPolicyChatValue("no such text"));
		policy.policyParam = 99;
		Assert.Equal(string.Empty, policy.GetPolicyParamText());
	}

	[Fact]
	public void EntryDataReadsGuideLinesAndScouts()
	{
		var data = new GuildData.GuildEntryData(new Dictionary<string, object>
		{
			{ "navi_id", 1002 }, { "scout_cnt", 3 },
			{ "naviact", new object[] { new Dictionary<string, object> { { "voice", "1002_710" }, { "anims", new object[] { "001", "002" } } } } },
		});
		Assert.Equal(1002, data.naviId);
		Assert.Equal(3, data.scoutCount);
		Assert.Equal("1002_710", data.naviActions[0].voice);
		Assert.Equal(new List<string> { "001", "002" }, data.naviActions[0].anims);
		Assert.Empty(new GuildData.GuildEntryData(new Dictionary<string, object>()).naviActions);
	}

	[Fact]
	public void PopupListRunsOnChangeOnlyForANewValue()
	{
		EngineHost.ResetAll();
		var list = new GameObject("policy").AddComponent<UIScrollablePopupList>();
		list.items = new List<string> { "a", "b" };
		var seen = new List<string>();
		list.onChange.Add(new EventDelegate(() => seen.Add(UIPopupList.current.value)));
		list.value = "b";
		list.value = "b";
		Assert.Equal(new List<string> { "b" }, seen);
		Assert.False(list.isOpen);
	}
}
