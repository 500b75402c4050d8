using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>Area 9 (composition, alchemy, rarity change, selling): its scenes after login, as SceneManager opens them.</summary>
[Collection("game")]
public class Area9Tests
{
	static void Login()
	{
		Assert.NotNull(GameWorld.server);
		GameWorld.Boot();
		PlayerHost.Wait(1f);
		PlayerHost.Execute("send Title StartLogin");
		PlayerHost.Wait(10f);
	}

	static GameObject Open(SceneId id, object param)
	{
		MonoSingleton<SceneManager>.instance.AddScene(id, param);
		for (int i = 0; i < 60; i++)
		{
			var root = PlayerHost.Find(id.ToString());
			if (root != null) return root;
			PlayerHost.Frames(1);
		}
		return null;
	}

	/// <summary>Sends a handler to the object of component c (what its button or loader would call), then steps a second.</summary>
	static void Send(Component c, string method)
	{
		Assert.StartsWith("sent", PlayerHost.Execute("send " + PlayerHost.PathOf(c.gameObject) + " " + method));
		PlayerHost.Wait(1f);
	}

	static string Text(GameObject root, string name)
	{
		return root.GetComponentsInChildren<UILabel>(true).First(l => l.name == name).text;
	}

	/// <summary>The base list (after its assets load), the character tapped, and the confirm it opens.</summary>
	static ChangeRarityConfirm Choose(GameObject root, string cid)
	{
		Send(root.GetComponentInChildren<ChangeRarityBaseSelect>(true), "OnLoadAsset");
		root.GetComponentsInChildren<CharacterIcon>().First(i => i.data.cid == cid).OnTap();
		PlayerHost.Wait(1f);
		return root.GetComponentInChildren<ChangeRarityConfirm>();
	}

	[Fact]
	public void ChangeRarityRaisesTheChosenCharacterUntilMaterialRunsOut()
	{
		Login();
		var root = Open(SceneId.ChangeRarity, null);
		PlayerHost.Wait(1f);
		Send(root.GetComponent<ChangeRarity>(), "OnLoadAsset");
		var result = root.GetComponentInChildren<ChangeRarityResult>(true);
		// Two changes: each takes one of the two materials owned and raises the max level by ten.
		foreach (var max in new[] { "50", "60" })
		{
			var confirm = Choose(root, "2");
			Assert.True(confirm.canExecute);
			Assert.Equal(max, Text(root, "afterMaxLvLabel"));
			Send(confirm, "OnClickOK");
			Send(result, "OnLoadAsset");
			Assert.Equal(max, Text(root, "maxLv"));
			Send(result, "OnTapClose");
		}
		// No material left: the confirm shows 0/1 and OK does nothing.
		var last = Choose(root, "2");
		Assert.False(last.canExecute);
		Assert.Equal("0/1", Text(root, "numLabel"));
		Send(last, "OnClickOK");
		Assert.False(result.gameObject.activeSelf);
	}

	[Fact]
	public void SkillBookListsTheSkillsMetAndOpensOne()
	{
		Login();
		var root = Open(SceneId.SkillBook, new SkillBook.BootParam { type = SkillBook.TYPE.SKILL });
		PlayerHost.Wait(1f);
		Send(root.GetComponent<SkillBook>(), "OnLoadAsset");
		Assert.Equal("3/3", Text(root, "numCount"));
		var plates = root.GetComponentsInChildren<SkillInfo>();
		// A skill not yet met shows no name and takes no tap; a met one opens its detail.
		Assert.Contains(plates, p => p.GetComponentInChildren<UILabel>().text == "???" && p.onClick == null);
		var met = plates.First(p => p.onClick != null);
		met.OnClick();
		PlayerHost.Wait(1f);
		Assert.NotNull(PlayerHost.Find("SkillDetail"));
	}

	[Fact]
	public void AlchemyFusesTheChosenBooks()
	{
		Login();
		var root = Open(SceneId.Alchemy, null);
		// The colour meters (a serialized list) get their entries as the scene file holds them.
		typeof(Area6Tests).GetMethod("FillLists", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { root });
		PlayerHost.Wait(1f);
		var alchemy = root.GetComponent<Alchemy.Alchemy>();
		Send(alchemy, "OnLoadAsset");
		var spinner = root.GetComponentsInChildren<Alchemy.AlchemyBook>()[0].GetComponentInChildren<Spinner>();
		// Two copies of the first book (of three owned) fill two of the ten meters.
		Send(spinner, "OnClickPlus");
		Send(spinner, "OnClickPlus");
		Assert.Equal("2/10", PlayerHost.Find("Alchemy/countLabel").GetComponent<UILabel>().text);
		Send(alchemy, "OnClickExecute");
		var confirm = root.GetComponentInChildren<Alchemy.AlchemyConfirmPopup>();
		Assert.StartsWith("sent", PlayerHost.Execute("send " + PlayerHost.PathOf(confirm.gameObject) + " Close yes"));
		PlayerHost.Wait(1f);
		var result = root.GetComponentInChildren<Alchemy.AlchemyResultPopup>(true);
		Send(result, "OnLoadAsset");
		Assert.Contains("200", Text(root, "itemLabel"));
	}
}
