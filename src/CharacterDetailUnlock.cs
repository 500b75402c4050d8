/*
 * Drives a popup that unlocks a character's latent skill in two server round trips. Show posts the
 * character id to the unlock endpoint, and the response lists the required materials. Their icons,
 * the character icon and the "common/latent" bundle are queued on one shared loader before
 * OnLoadAsset fills the panel. The execute button posts to the execute endpoint; on success the
 * listed sound effects load, then a Spine motion plays, and finishing it hides the panel and
 * reports through onClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ProtocolService;

public class CharacterDetailUnlock : MonoBehaviour
{
	public CharacterDetailUnlock.OnCloseCallback onClose;

	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private SpineUtility spine;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private Commons.LongTap button;
	[SerializeField]
	private List<LatentSkillItem> items = new List<LatentSkillItem>();
	[SerializeField]
	private CharacterIconBase charIcon;
	[SerializeField]
	private UILabel charLevel;
	[SerializeField]
	private UILabel charName;

	[SerializeField]
	UISprite bgSprite;
	[SerializeField]
	UISprite attrSprite;
	[SerializeField]
	UISprite rareSprite;
	[SerializeField]
	UILabel nameLabel;
	[SerializeField]
	UILabel attrLabel;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	UILabel descLabel;

	CharacterDetailData.Detail detailData;
	CharacterIconAsset iconAsset;
	ItemIconAsset itemAsset;
	/// <summary>
	/// Filled from the unlock response; OnLoadAsset reads it for the item slots and the button
	/// state.
	/// </summary>
	List<LatentSkillItem.Material> materials = new List<LatentSkillItem.Material>();

	ExecData execData;
	/// <summary>
	/// Index of the next clip to play on an "se" event; OnLoadSE resets it before each playback.
	/// </summary>
	int seIndex;

	public void Show(CharacterDetailData.Detail data, CharacterDetailUnlock.OnCloseCallback callback)
	{
		detailData = data;
		onClose = callback;

		var service = new DefaultService();
		service.url = "card/uskill/unlock/";
		service.request.param.Add("cid", detailData.cid);
		service.onRecieveResponse += OnReceiveUnlock;
		service.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}

	void OnReceiveUnlock(ProtocolServiceBase service)
	{
		if(iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}

		if(itemAsset == null)
		{
			itemAsset = new ItemIconAsset(loader);
		}

		// Clearing here, after the icon assets are built but before any ids are queued, starts
		// each response with an empty load list. The same loader is cleared and reused later for
		// the sound effects.
		loader.Clear();

		materials.Clear();

		object obj;
		if(service.responseObject.param.TryGetValue("materials", out obj))
		{
			foreach(var elem in (obj as object[]))
			{
				materials.Add(new LatentSkillItem.Material(elem as IDictionary<string, object>));
			}
		}

		foreach(var elem in materials)
		{
			itemAsset.AddLoadMasterId(elem.category, elem.type, elem.mid);
		}

		iconAsset.AddLoadMasterId(detailData.mid);

		loader.Add("common/latent");
		// Set replaces any handler on onLoad, including the one the execute path installs, so only
		// the current callback runs when loading finishes.
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load();
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		gameObject.SetActive(true);


		for(int i = 0; i < items.Count; ++i)
		{
			// Slots beyond the material count get null. For example, with 3 slots and 2 materials,
			// slot 2 is initialised with null.
			items[i].Init(itemAsset, (i >= materials.Count) ? null : materials[i]);
		}

		grid.Reposition();

		// The button is enabled only when every material has owned >= need. With no materials it
		// stays enabled.
		var buttonIsEnabled = true;
		foreach(var elem in materials)
		{
			if(elem.owned < elem.need)
			{
				buttonIsEnabled = false;
				break;
			}
		}

		button.isEnabled = buttonIsEnabled;

		charIcon.Init(detailData, iconAsset, loader);
		var chara = MonoSingleton<DataManager>.instance.GetCharacter(detailData.mid);
		if(chara != null)
		{
			charName.text = chara.name;

			// A master character shows only the max level. Others show the current level and the
			// max level.
			if(detailData.isMaster)
			{
				charLevel.text = Localization.Format("POP_CHARA_MAXLV_FORMAT", detailData.maxlevel);
			}
			else
			{
				charLevel.text = Localization.Format("POP_CHARA_LV_FORMAT", detailData.level, detailData.maxlevel);
			}
		}
		else
		{
			charName.text = string.Empty;
			charLevel.text = string.Empty;

		}

		var skillData = detailData.latentSkill.master;
		
		if(skillData != null)
		{
			bgSprite.color = CommonAtlasSprite.GetAttrColor(skillData.attr);
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(skillData.attr);
			attrSprite.MakePixelPerfect();

			rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(skillData.rare, false);
			nameLabel.text = skillData.name;
			descLabel.text = skillData.GetInfoStringForDetail();
			scrollView.ResetPosition();

			// Attribute values 1 to 6 map to localized colour strings. Any other value keeps "-".
			var attrString = "-";
			switch(skillData.attr)
			{
				case 1: attrString = Localization.Get("CMN_ATTR_FIRE_COLOR"); break;
				case 2: attrString = Localization.Get("CMN_ATTR_WATER_COLOR"); break;
				case 3: attrString = Localization.Get("CMN_ATTR_TREE_COLOR"); break;
				case 4: attrString = Localization.Get("CMN_ATTR_LIGHT_COLOR"); break;
				case 5: attrString = Localization.Get("CMN_ATTR_DRAK_COLOR"); break;
				case 6: attrString = Localization.Get("CMN_ATTR_GOD_COLOR"); break;
			}
			attrLabel.text = Localization.Format("CHR_DETAIL_ATTR_FORMAT", attrString);
		}
	}

	public void OnClickExecute()
	{
		var service = new DefaultService();
		service.url = "card/uskill/unlock/execute/";
		service.request.param.Add("cid", detailData.cid);
		service.onRecieveResponse += OnReceiveUnlockExec;
		service.isLoading = false;
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		ProtocolManager.Request(service);
	}

	void OnReceiveUnlockExec(ProtocolServiceBase service)
	{
		execData = new ExecData(service.responseObject.param);

		// On failure only the loading indicator is hidden. The panel stays open and onClose is not
		// called.
		if(execData.success)
		{
			//  再生SE読み込み
			loader.Clear();
			foreach(var elem in execData.seids)
			{
				loader.Add("se/" + elem.ToString());
			}

			EventDelegate.Set(loader.onLoad, OnLoadSE);
			loader.Load();
		}
		else
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
		}
	}

	public void OnLoadSE()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		//  SE再生用にSEのオーディオ控える
		seIndex = 0;
		execData.clips.Clear();
		foreach(var elem in execData.seids)
		{
			execData.clips.Add(loader.LoadObject("se/" + elem.ToString(), elem.ToString()) as AudioClip);
		}

		//  再生するモーションのロード

		spine.gameObject.SetActive(true);
		spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("common/latent", "motion"), loader));
		spine.sortingOrder = 10;
		var entry = spine.SetAnimation("senzaikaihou", false);
		if(entry != null)
		{
			entry.Event += OnEvent;
			entry.Complete += OnComplete;
		}
		else
		{
			// With no animation entry, completion is triggered at once. The panel then closes and
			// the callback fires without any sound.
			OnComplete(null, 0, 0);
		}
	}

	void OnEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// "se" events beyond the number of loaded clips are ignored.
		if(e.ToString() == "se" && seIndex < execData.clips.Count)
		{
			MonoSingleton<SoundManager>.instance.PlaySE(execData.clips[seIndex++]);
		}
	}

	void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		gameObject.SetActive(false);
		if(onClose != null)
		{
			onClose(execData.success);

		}
	}

	public void OnClickClose()
	{
		// Closing here hides the panel without calling onClose.
		gameObject.SetActive(false);
	}

	public void OnItemClick(LatentSkillItem item)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam(item.matelial.mid, false));
	}

	public class ExecData
	{
		public bool success;
		public List<int> seids = new List<int>();
		public List<AudioClip> clips = new List<AudioClip>();

		/// <summary>
		/// A null dictionary leaves success false and both lists empty. Success requires a "status"
		/// whose text is exactly "0", so a missing status also counts as failure.
		/// </summary>
		public ExecData(IDictionary<string, object> data)
		{
			if(data == null) return;

			object obj;

			if(data.TryGetValue("status", out obj))
			{
				success = (obj.ToString() == "0");
			}

			if(data.TryGetValue("seids", out obj))
			{
				foreach(var elem in (obj as object[]))
				{
					seids.Add(int.Parse(elem.ToString()));
				}
			}
		}
	}

	/// <summary>
	/// Receives ExecData.success once the unlock motion completes.
	/// </summary>
	public delegate void OnCloseCallback(bool done);
}
