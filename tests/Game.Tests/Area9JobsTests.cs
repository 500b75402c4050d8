using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// Area 9 jobs: the strengthening shown (StrengthMixed for characters, StrengthAccesory for accessories, their
/// StrengthCard materials), played by the composition's action screens as the Composition scene opens them.
/// </summary>
[Collection("game")]
public class Area9JobsTests
{
	/// <summary>Logs in and opens Composition from the party menu, laid out as in Area9Tests.</summary>
	static GameObject Open()
	{
		const BindingFlags f = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(Area9Tests).GetMethod("Login", f).Invoke(null, null);
		return (GameObject)typeof(Area9Tests).GetMethod("OpenComposition", f).Invoke(null, new object[] { "OnClickComposition" });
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

	[Fact]
	public void CharacterStrengtheningCountsTheLevelsUpThenWaitsForATap()
	{
		var root = Open();
		// Base 1 (Akane) eats 2 (Aoi): Lv1 -> Lv5, as the server's composition/exe answers.
		Do("send Composition/BASE/iconRoot/1 OnTap");
		Do("send Composition/MATERIAL/iconRoot/2 OnTap");
		Do("send Composition/MATERIAL OnClickOK");
		Do("send Composition/MATERIAL OnClickConfirmOK");
		Do("send Composition/CONFIRM OnClickExe");
		Assert.StartsWith("sent", PlayerHost.Execute("send Composition/SKILLCONFIRM OnClickExe"));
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
}
