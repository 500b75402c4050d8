using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// Composition jobs: the strengthening shown (StrengthMixed for characters, StrengthAccesory for accessories, their
/// StrengthCard materials), played by the composition's action screens as the Composition scene opens them.
/// </summary>
[Collection("game")]
public class CompositionJobsTests
{
	/// <summary>Logs in and opens Composition from the party menu, laid out as in CompositionTests.</summary>
	static GameObject Open()
	{
		const BindingFlags f = BindingFlags.Static | BindingFlags.NonPublic;
		GameWorld.Login();
		return (GameObject)typeof(CompositionTests).GetMethod("OpenComposition", f).Invoke(null, new object[] { "OnClickComposition" });
	}

	static void Do(string line)
	{
		Assert.StartsWith("sent", PlayerHost.Execute(line));
		PlayerHost.Wait(1f);
	}

	/// <summary>Steps frames until the touch sprite shows (the effect's onFinish), keeping each level text shown on the way.</summary>
	static List<string> PlayUntilTouch(GameObject touch, System.Func<UILabel> level)
	{
		var seen = new List<string>();
		for (int i = 0; i < 30 * 20 && !touch.activeSelf; i++)
		{
			PlayerHost.Frames(1);
			var l = level();
			if (l != null && (seen.Count == 0 || seen[seen.Count - 1] != l.text)) seen.Add(l.text);
		}
		Assert.True(touch.activeSelf);
		return seen;
	}

	/// <summary>Base 1 (Akane) eats 2 (Aoi): Lv1 -> Lv5, as the server's composition/exe answers.</summary>
	static void StrengthenAkaneWithAoi()
	{
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL/iconRoot/2 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Do("send Composition/CONFIRM OnClickExe");
		Assert.StartsWith("sent", PlayerHost.Execute("send Composition/SKILLCONFIRM OnClickExe"));
	}

	[Fact]
	public void CharacterStrengtheningCountsTheLevelsUpThenWaitsForATap()
	{
		var root = Open();
		StrengthenAkaneWithAoi();
		var action = root.GetComponentInChildren<CompositionAction>();
		var mixed = root.GetComponentInChildren<StrengthMixed>();
		Assert.NotNull(mixed);
		Assert.Equal(1, mixed._fromLevel);
		Assert.Equal(5, mixed._toLevel);
		// The material's card is on the ring, then flies into the base and is gone.
		PlayerHost.Wait(0.5f);
		Assert.Single(root.GetComponentsInChildren<StrengthCard>());
		Assert.False(action.touchSprite.activeSelf);
		var seen = PlayUntilTouch(action.touchSprite, () => mixed._levelBaseText);
		Assert.Equal(new[] { "Lv. 1", "Lv. 2", "Lv. 3", "Lv. 4", "Lv. 5" }, seen);
		Assert.Empty(root.GetComponentsInChildren<StrengthCard>());
		// The A2 part cleared the gauge's labels; the tap ends the effect and shows the result.
		Assert.True(mixed._levelBaseText == null);
		Do("send Composition/CHARACTION OnClick");
		Assert.True(mixed == null);
		Assert.True(PlayerHost.Find("Composition/CHARRESULT").activeInHierarchy);
	}

	/// <summary>The gauge skipped while it counts: no level is counted after the skip, and the effect still ends on the tap.</summary>
	[Fact]
	public void CharacterStrengtheningSkippedDuringTheGaugeCountsNoFurther()
	{
		var root = Open();
		StrengthenAkaneWithAoi();
		var action = root.GetComponentInChildren<CompositionAction>();
		var mixed = root.GetComponentInChildren<StrengthMixed>();
		for (int i = 0; i < 30 * 20 && mixed._levelBaseText.text != "Lv. 2"; i++) PlayerHost.Frames(1);
		Assert.Equal("Lv. 2", mixed._levelBaseText.text);
		mixed.SkipExpPart();
		var seen = PlayUntilTouch(action.touchSprite, () => mixed._levelBaseText);
		Assert.Equal(new[] { "Lv. 2" }, seen);
		Assert.True(mixed._levelBaseText == null);
		Do("send Composition/CHARACTION OnClick");
		Assert.True(PlayerHost.Find("Composition/CHARRESULT").activeInHierarchy);
	}

	[Fact]
	public void AccessoryStrengtheningRingsBothMaterialsAndFillsTheGauge()
	{
		var root = Open();
		// Accessory 1 eats 2 and 3: Lv1 -> Lv3.
		Do("send Composition/BASE OnClickAccessory");
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL/iconRoot/2 OnTap");
		Do("send Composition/MATERIAL/iconRoot/3 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Assert.StartsWith("sent", PlayerHost.Execute("send Composition/ACCSCONFIRM OnClickExec"));
		var action = root.GetComponentInChildren<CompositionAccsAction>();
		var sa = root.GetComponentInChildren<StrengthAccesory>();
		Assert.Equal(2, sa._materials.Count);
		PlayerHost.Wait(0.8f);
		// Two cards on the ring: the first at the top, the second below it (radius 260, raised by 110).
		var cards = root.GetComponentsInChildren<StrengthCard>();
		Assert.Equal(2, cards.Length);
		Assert.Equal(370f, cards[0].transform.localPosition.y, 1);
		Assert.Equal(-150f, cards[1].transform.localPosition.y, 1);
		var seen = PlayUntilTouch(action.touchSprite, () => sa._levelBaseText);
		Assert.Equal(new[] { "Lv. 1", "Lv. 2", "Lv. 3" }, seen);
		Assert.Equal("+2", sa._levelupText.text);
		Do("send Composition/ACCSACTION OnClick");
		Assert.True(PlayerHost.Find("Composition/ACCSRESULT").activeInHierarchy);
		Assert.Equal("Lv3/", PlayerHost.Find("Composition/ACCSRESULT/lv").GetComponent<UILabel>().text);
	}

	const string Result = "Composition/CHARRESULT/";
	const string Salvage = Result + "skillWarningPopup/salvagePopup";

	/// <summary>
	/// Akane (Fire Slash; her master lists two skills) fed two books: Water Shot takes her second slot, Guard Up is offered.
	/// </summary>
	static GameObject FuseTwoBooks(params string[] requests)
	{
		const BindingFlags f = BindingFlags.Static | BindingFlags.NonPublic;
		GameWorld.Login();
		// Requests made first (url?key=value&...), as another screen would make them.
		foreach (var r in requests)
		{
			var parts = r.Split('?');
			var param = parts[1].Split('&').Select(kv => kv.Split('=')).Select(kv => (kv[0], (object)kv[1])).ToArray();
			typeof(PartyTests).GetMethod("Request", f).Invoke(null, new object[] { parts[0], param });
		}
		var root = (GameObject)typeof(CompositionTests).GetMethod("OpenComposition", f).Invoke(null, new object[] { "OnClickComposition" });
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL OnClickBook");
		Do("send Composition/MATERIAL OnClickSkillPlus 1");
		Do("send Composition/MATERIAL OnClickSkillPlus 2");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Do("send Composition/CONFIRM OnClickExe");
		Do("send Composition/SKILLCONFIRM OnClickExe");
		Do("send Composition/CHARACTION OnClick");
		return root;
	}

	/// <summary>FuseTwoBooks, then her skills kept as they are (the select popup's OK, then its confirm): Guard Up would be lost, the warning lists it.</summary>
	static GameObject FuseTwoBooksAndKeepTheSkills(params string[] requests)
	{
		var root = FuseTwoBooks(requests);
		Do("send " + Result + "skillSelectPopup OnClickOK");
		Do("send " + Result + "skillSelectConfirmPopup OnClickOK");
		Assert.True(PlayerHost.Find(Result + "skillWarningPopup").activeSelf);
		return root;
	}

	static int Books(GameObject root, int skillid)
	{
		var b = root.GetComponent<Composition>().compData.books.FirstOrDefault(x => x.skillid == skillid);
		return b == null ? 0 : b.num;
	}

	[Fact]
	public void SalvageTurnsASkillLeftOutIntoItsBook()
	{
		var root = FuseTwoBooksAndKeepTheSkills();
		var row = PlayerHost.Find(Result + "skillWarningPopup/scrollView/itemPrefab");
		Assert.Equal("Guard Up", row.GetComponentInChildren<UILabel>(true).text);
		// Guard Up marked for salvage; the salvage popup counts one of the two blank books held and lets it go ahead.
		Do("send " + PlayerHost.PathOf(row) + " OnClick");
		Do("send " + Result + "skillWarningPopup OnPressButton yes");
		Assert.True(PlayerHost.Find(Salvage + "/salvageGroup").activeSelf);
		Assert.Contains(GameWorld.server.api.requests, r => r.Key.Contains("card/booklize/some/precheck"));
		Assert.True(PlayerHost.Find(Salvage + "/yesButton").GetComponent<Commons.LongTap>().isEnabled);
		Assert.False(PlayerHost.Find(Salvage + "/buyBlankbookButton").activeSelf);
		Assert.Equal(" 2", PlayerHost.Find(Salvage + "/beforeCount/_numLabel").GetComponent<UILabel>().text);
		Assert.Equal(" 1", PlayerHost.Find(Salvage + "/afterCount/_numLabel").GetComponent<UILabel>().text);
		// Its row opens the book's detail (SkillBookDetail, served by card/skilldetail).
		Do("send " + PlayerHost.PathOf(PlayerHost.Find(Salvage + "/scrollView/prefab")) + " OnClick");
		Assert.True(PlayerHost.Find("SkillBookDetail/main").activeSelf);
		Assert.Equal("Guard Up", PlayerHost.Find("SkillBookDetail/nameLabel").GetComponent<UILabel>().text);
		Do("send SkillBookDetail OnPressClose");
		Do("send " + Salvage + " OnPressButton yes");
		// setskill kept Fire Slash and Water Shot and made a Guard Up book of a blank one: the books' confirm shows it, and the
		// Guard Up book used in the fusion (four copies, three left) is back to four.
		var setskill = GameWorld.server.api.requests.Last(r => r.Key.Contains("composition/setskill")).Value;
		Assert.Equal(new object[] { 2002 }, ((object[])setskill["blanks"]).Select(o => (object)System.Convert.ToInt32(o)).ToArray());
		Assert.Equal("Water Shot", PlayerHost.Find(Result + "skills#2/nameLabel").GetComponent<UILabel>().text);
		Assert.True(PlayerHost.Find(Result + "skillBooktConfirmPopup").activeSelf);
		Do("send Composition/CHARRESULT OnClickRestart");
		Assert.Equal(4, Books(root, 2002));
	}

	[Fact]
	public void SalvageIsHeldBackUntilABlankBookIsBought()
	{
		// Both skill blank books spent first (two books of Fire Slash made at the character's detail).
		var root = FuseTwoBooksAndKeepTheSkills("card/booklize/execute/?cid=1&skillid=2001", "card/booklize/execute/?cid=1&skillid=2001");
		Do("send " + PlayerHost.PathOf(PlayerHost.Find(Result + "skillWarningPopup/scrollView/itemPrefab")) + " OnClick");
		Do("send " + Result + "skillWarningPopup OnPressButton yes");
		// None held: the precheck refuses, so Yes is off and the blank book is offered for coin.
		var yes = PlayerHost.Find(Salvage + "/yesButton").GetComponent<Commons.LongTap>();
		Assert.False(yes.isEnabled);
		Assert.True(PlayerHost.Find(Salvage + "/buyBlankbookButton").activeSelf);
		Assert.Equal(" 0", PlayerHost.Find(Salvage + "/beforeCount/_numLabel").GetComponent<UILabel>().text);
		int coin = MonoSingleton<DataManager>.instance.playerData.coin;
		Do("send " + Salvage + " OnClickBuyBlankbookButton");
		Assert.True(PlayerHost.Find(Salvage + "/confirm").activeInHierarchy);
		Do("send " + Salvage + "/confirm OnClickYes");
		// One bought (10 coin): the popup counts it and lets the salvage go ahead.
		Assert.True(yes.isEnabled);
		Assert.Equal(" 1", PlayerHost.Find(Salvage + "/beforeCount/_numLabel").GetComponent<UILabel>().text);
		Assert.Equal(coin - 10, MonoSingleton<DataManager>.instance.playerData.coin);
		Do("send " + Salvage + " OnPressButton yes");
		Do("send Composition/CHARRESULT OnClickRestart");
		Assert.Equal(4, Books(root, 2002));
	}

	[Fact]
	public void SkillSelectKeepsTheNewSkillInPlaceOfAnOldOne()
	{
		FuseTwoBooks();
		const string Popup = Result + "skillSelectPopup";
		// The popup's rows: the result's skills (Fire Slash and Water Shot kept in her two slots, Guard Up offered), each with its kept mark.
		bool[] Kept() { return Enumerable.Range(1, 3).Select(i => PlayerHost.Find(Popup + "/keptMarks#" + i).activeSelf).ToArray(); }
		// Both slots taken: Guard Up is not kept; Water Shot let go, OK waits for the free slot; Guard Up takes it.
		Do("send " + Popup + " Select 2");
		Assert.Equal("Guard Up", PlayerHost.Find(Popup + "/items#3/nameLabel").GetComponent<UILabel>().text);
		Assert.Equal(new[] { true, true, false }, Kept());
		Do("send " + Popup + " Select 1");
		Do("send " + Popup + " OnClickOK");
		Assert.True(PlayerHost.Find(Popup).activeSelf);
		Do("send " + Popup + " Select 2");
		Assert.Equal(new[] { true, false, true }, Kept());
		Do("send " + Popup + " OnClickOK");
		Do("send " + Result + "skillSelectConfirmPopup OnClickOK");
		// Water Shot, dropped, is what the warning lists; on (nothing salvaged) setskill keeps Fire Slash and Guard Up.
		var row = PlayerHost.Find(Result + "skillWarningPopup/scrollView/itemPrefab");
		Assert.Equal("Water Shot", row.GetComponentInChildren<UILabel>(true).text);
		Do("send " + Result + "skillWarningPopup OnPressButton yes");
		Do("send " + Salvage + " OnPressButton yes");
		var setskill = GameWorld.server.api.requests.Last(r => r.Key.Contains("composition/setskill")).Value;
		Assert.Equal(new[] { "2001", "2002" }, ((object[])setskill["skills"]).Select(System.Convert.ToString).ToArray());
		Assert.Equal("Guard Up", PlayerHost.Find(Result + "skills#2/nameLabel").GetComponent<UILabel>().text);
	}
}
