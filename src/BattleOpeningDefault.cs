/*
 * Plays the versus intro before a battle with a Spine skeleton and a UI animation. Init must run
 * first: it records the battle type, which picks the Spine asset and the animation object, queues
 * that asset on the loader, and fills both sides' labels. LoadAssets then builds the skeleton, and
 * StartAnimation puts the two leader sprites on it and starts vs_in. Spine events drive the rest:
 * vs_in opens the overlay, vs_out hides the background and calls the finish callback, and vs_end
 * switches to the loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleOpeningDefault : BattleOpening
{
	/// <summary>
	/// Label set for one side of the intro; nums gets one text per trophy count.
	/// </summary>
	[Serializable]
	public class PlayerInfoUI
	{
		public UILabel charName;

		public UILabel userName;

		public UILabel userTitle;

		public UILabel userPower;

		public UILabel userGuild;

		public List<UILabel> nums = new List<UILabel>();
	}

	[SerializeField]
	private UITexture background;

	[SerializeField]
	private SpineUtility spine;

	[SerializeField]
	private UIAnimation anim;

	[SerializeField]
	private PlayerInfoUI playerInfo = new PlayerInfoUI();

	[SerializeField]
	private PlayerInfoUI enemyInfo = new PlayerInfoUI();

	[SerializeField]
	private List<GameObject> animObjects = new List<GameObject>();

	private long playerLeaderMId;

	private long enemyLeaderMId;

	private Battle.BATTLETYPE battleType;

	/// <summary>
	/// ENEMY and BOSS battles use the second skeleton; every other type uses the first.
	/// </summary>
	private string spineName => battleType switch
	{
		Battle.BATTLETYPE.ENEMY => "battle_start/2", 
		Battle.BATTLETYPE.BOSS => "battle_start/2", 
		_ => "battle_start/1", 
	};

	/// <summary>
	/// For ENEMY and BOSS the enum value itself indexes animObjects, and other types use index 0;
	/// an index outside the list returns null.
	/// </summary>
	private GameObject GetAnimObject()
	{
		int num = 0;
		switch (battleType)
		{
		case Battle.BATTLETYPE.ENEMY:
		case Battle.BATTLETYPE.BOSS:
			num = (int)battleType;
			break;
		}
		if (num >= 0 && num < animObjects.Count)
		{
			return animObjects[num];
		}
		return null;
	}

	private string objectName
	{
		get
		{
			GameObject animObject = GetAnimObject();
			return (!(animObject != null)) ? string.Empty : animObject.name;
		}
	}

	private string animInName => $"opening_{objectName}_in";

	private string animOutName => $"opening_{objectName}_out";

	public override void Init(Battle.BATTLETYPE type, BattleData.BattleDirection direct, AssetBundleLoader loader, Dictionary<long, Sprite> sprites, bool isNoName = false)
	{
		// An id set earlier through SetGround is kept; the direction's bgid fills it only when it
		// is empty.
		if (string.IsNullOrEmpty(groundId))
		{
			groundId = direct.bgid.ToString();
		}
		battleType = type;
		// Every animation object is hidden first, so only the one for this battle type stays
		// active.
		anim.gameObject.SetActive(value: false);
		foreach (GameObject animObject in animObjects)
		{
			animObject.SetActive(value: false);
		}
		GameObject animObject2 = GetAnimObject();
		if (animObject2 != null)
		{
			animObject2.SetActive(value: true);
		}
		loader.Add(spineName);
		playerLeaderMId = LeaderCharacterMId(direct.players);
		enemyLeaderMId = LeaderCharacterMId(direct.enemies);
		// Null entries are written for both leaders so the dictionary holds both keys;
		// StartAnimation only attaches a sprite whose value is not null.
		sprites[playerLeaderMId] = null;
		sprites[enemyLeaderMId] = null;
		// An exception part way through leaves the later labels unchanged and is discarded.
		try
		{
			playerInfo.userName.text = direct.playerInfo.name;
			playerInfo.charName.text = CharacterName(playerLeaderMId);
			playerInfo.userTitle.text = CharacterTitle(direct.playerInfo);
			playerInfo.userPower.text = Localization.Get("CMN_POWER") + " " + direct.playerInfo.bpt;
			playerInfo.userGuild.text = ((!string.IsNullOrEmpty(direct.playerInfo.guildName)) ? direct.playerInfo.guildName : Localization.Get("GLD_NOT_BELONG"));
			// Labels beyond the trophy list show x0: three labels with trophys 5 and 2 give x5,
			// x2, x0.
			for (int i = 0; i < playerInfo.nums.Count; i++)
			{
				if (i < direct.playerInfo.trophys.Count)
				{
					playerInfo.nums[i].text = "x" + direct.playerInfo.trophys[i];
				}
				else
				{
					playerInfo.nums[i].text = "x0";
				}
			}
			enemyInfo.userName.text = ((!isNoName) ? direct.enemyInfo.name : string.Empty);
			enemyInfo.charName.text = CharacterName(enemyLeaderMId);
			enemyInfo.userTitle.text = CharacterTitle(direct.enemyInfo);
			enemyInfo.userPower.text = Localization.Get("CMN_POWER") + " " + direct.enemyInfo.bpt;
			enemyInfo.userGuild.text = ((!string.IsNullOrEmpty(direct.enemyInfo.guildName)) ? direct.enemyInfo.guildName : Localization.Get("GLD_NOT_BELONG"));
			for (int j = 0; j < enemyInfo.nums.Count; j++)
			{
				if (j < direct.enemyInfo.trophys.Count)
				{
					enemyInfo.nums[j].text = "x" + direct.enemyInfo.trophys[j];
				}
				else
				{
					enemyInfo.nums[j].text = "x0";
				}
			}
		}
		catch (Exception)
		{
		}
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
		// Loads the skeleton named by spineName, so battleType must already be set by Init.
		SpineUtility.SpineAssetDirect spineAssetDirect = new SpineUtility.SpineAssetDirect(this.spineName, "skeleton");
		if (spineAssetDirect != null)
		{
			spine.sortingOrder = 1;
			spine.Create(SpineUtility.Load(spineAssetDirect, loader), string.Empty, null, -1);
		}
	}

	public override void StartAnimation(Dictionary<long, Sprite> sprites, OnEventDelegate onFinish)
	{
		this.onFinish = onFinish;
		background.gameObject.SetActive(value: true);
		base.gameObject.SetActive(value: true);
		spine.skeletonAnimation.Reset();
		// Without a skeleton there is nothing to play, so the callback passed in fires at once.
		if (spine.skeletonAnimation.skeleton == null)
		{
			background.gameObject.SetActive(value: true);
			base.gameObject.SetActive(value: true);
			if (onFinish != null)
			{
				onFinish();
			}
			return;
		}
		Sprite value = null;
		sprites.TryGetValue(playerLeaderMId, out value);
		if (value != null)
		{
			// CreateAttachment returns null on failure, in which case the slot keeps its current
			// attachment.
			Spine.Attachment attachment = CreateAttachment(value);
			if (attachment != null)
			{
				spine.skeletonAnimation.skeleton.FindSlot("illust/illust_1").Attachment = attachment;
			}
		}
		value = null;
		sprites.TryGetValue(enemyLeaderMId, out value);
		if (value != null)
		{
			Spine.Attachment attachment2 = CreateAttachment(value);
			if (attachment2 != null)
			{
				spine.skeletonAnimation.skeleton.FindSlot("illust/illust_2").Attachment = attachment2;
			}
		}
		// The handlers are attached to this track entry; OnSpineEvent carries the rest of the
		// sequence.
		Spine.TrackEntry trackEntry = spine.SetAnimation("vs_in", loop: false);
		trackEntry.Event += OnSpineEvent;
		trackEntry.Complete += OnSpineComplete;
	}

	public override void Stop()
	{
		anim.gameObject.SetActive(value: false);
		base.gameObject.SetActive(value: false);
		// Errors from resetting the skeleton are discarded, so Stop returns normally after hiding
		// the objects.
		try
		{
			spine.Reset();
		}
		catch (Exception)
		{
		}
	}

	public override void Skip()
	{
		anim.gameObject.SetActive(value: false);
		spine.SetAnimation("vs_loop", loop: true);
	}

	public void OnAnimationFinished()
	{
	}

	/// <summary>
	/// Returns the mid of the party at key 1, or 0 when the dictionary is empty.
	/// </summary>
	private long LeaderCharacterMId(Dictionary<int, BattleData.BattleParty> chars)
	{
		long result = 0L;
		if (chars.Count < 1)
		{
			return result;
		}
		return chars[1].mid;
	}

	private string CharacterName(long mid)
	{
		string result = string.Empty;
		MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(mid);
		if (character != null)
		{
			result = character.name;
		}
		return result;
	}

	private string CharacterTitle(BattleData.UserInfo info)
	{
		return TitleData.GetTitle(info.title1, info.title2).name;
	}

	/// <summary>
	/// Dispatches on the event's string form; names other than these three are ignored.
	/// </summary>
	private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch (e.ToString())
		{
		case "vs_in":
			anim.gameObject.SetActive(value: true);
			anim.Play(animInName, dsiable: true);
			break;
		case "vs_out":
			background.gameObject.SetActive(value: false);
			anim.Play(animOutName, dsiable: true);
			OnFinish();
			break;
		case "vs_end":
			spine.SetAnimation("vs_loop", loop: true);
			break;
		}
	}

	private void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
	}

	/// <summary>
	/// Builds a region attachment from the sprite with the Spine/SkeletonGhost shader; any
	/// exception yields null.
	/// </summary>
	private Spine.RegionAttachment CreateAttachment(Sprite sprite)
	{
		try
		{
			SpriteAttachmentLoader spriteAttachmentLoader = new SpriteAttachmentLoader(sprite, Shader.Find("Spine/SkeletonGhost"));
			return spriteAttachmentLoader.NewRegionAttachment(null, sprite.name, string.Empty);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
