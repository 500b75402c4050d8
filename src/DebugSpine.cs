/*
 * Debug screen that lists Spine animations, loads the chosen one either from asset bundles or from
 * text files fetched from the web, and plays a selected animation with optional character swaps.
 * On scene start it requests a server list of story spines, merges it into the built-in menu, then
 * loads a background before showing the UI. Picking an entry starts a load; when it finishes,
 * OnFinishSpineLoad fills the animation and option popups, resets placement, and either plays or
 * enables the play button. Pinch, slider and drag input change the spine's scale and position, and
 * presses that reach no widget close the popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using ProtocolService;
using Spine;
using Random = UnityEngine.Random;

public class DebugSpine : MonoBehaviour
{
	public AssetBundleLoader loader;
	public GameObject main;

	public UITexture bgTexture;
	public UIScrollablePopupList spineList;
	public UIScrollablePopupList animationList;
	public List<UIScrollablePopupList> optionLists = new List<UIScrollablePopupList>();
	public SpineUtility spine;

	public UIButton button;
	public UICatcher uiCatcher;
	public UILabel scaleLabel;
	public UILabel debugLabel;
	public UIToggle easyTouchSwitch;
	public UISlider scaleSlider;

	public TextLoader textLoader;

	/// <summary>
	/// Placement used by server entries that have no raw file data.
	/// </summary>
	static readonly Vector3 defPos = new Vector3(0f,-400.0f,0.0f);
	private float scaleMin = 0.1f;		//拡大率変化下限値
	private float scaleMax = 3.0f;		//拡大率変化上限値
	private SpineInfo currentSpineInfo;

	/// <summary>
	/// File names of a spine delivered as separate files: atlas, skeleton json, an optional scale
	/// file and the textures. A key missing from the data leaves its field null, or texs empty.
	/// </summary>
	class RawFiles
	{
		public string atlas;
		public string json;
		public string scale;
		public List<string> texs = new List<string>();
		

		public RawFiles(IDictionary<string,object> data)
		{
			object dummy;
			if( data.TryGetValue("atlas",out dummy))
				atlas = dummy.ToString();
			if( data.TryGetValue("json",out dummy))
				json = dummy.ToString();
			if( data.TryGetValue("scale",out dummy))
				scale = dummy.ToString();
			if( data.TryGetValue("texs",out dummy))
			{
				// The texs value is expected to be an object array; each element is stored through
				// ToString.
				foreach(var v in dummy as object[])
				{
					texs.Add( v.ToString());
				}
			}
		}
	};

	/// <summary>
	/// One menu entry: where its assets come from, its placement and scale, and whether it plays on
	/// load. Subclasses override the virtual methods to queue extra assets, build the skeleton
	/// differently and supply option lists.
	/// </summary>
	class SpineInfo
	{
		public string assetName;
		public string objName;
		public Vector3 pos;
		public float scale;
		public bool autoStart = false;

		public string name;
		public RawFiles raw;

		/// <summary>
		/// Used by the built-in menu; name and raw stay null, so these entries always take the
		/// asset bundle path in OnChangeSpineList.
		/// </summary>
		public SpineInfo( string asset, string name, Vector3 pos, float scale = 1.0f, bool autoStart = false)
		{
			this.assetName = asset;
			this.objName = name;
			this.pos = pos;
			this.scale = scale;
			this.autoStart = autoStart;
		}

		/// <summary>
		/// Built from one server list item. Whether raw is present decides both the defaults below
		/// and, later, whether the spine is read from text files or from bundles.
		/// </summary>
		public SpineInfo( AssetBundleLoader loader,IDictionary<string,object> data)
		{
			object dmy;
			if( data.TryGetValue("name",out dmy))
				name = dmy.ToString();
			if( data.TryGetValue("asset",out dmy))
				assetName = dmy.ToString();
			if( data.TryGetValue("objname",out dmy))
				objName = dmy.ToString();
			if( data.TryGetValue("raw",out dmy))
				raw = new RawFiles(dmy as IDictionary<string,object>);

			if( raw != null)
			{
				// ストーリースパインは規定値で処理
				pos = Vector3.zero;
				scale = 1.0f;
				autoStart = false;
			}
			else
			{
				pos = defPos;
				scale = 0.6f;
				autoStart = false;
			}
		}

		/// <summary>
		/// Only queues the bundle; the caller clears the loader beforehand and starts the load
		/// afterwards.
		/// </summary>
		public virtual void AddAsset(AssetBundleLoader loader)
		{
			loader.Add(assetName);
		}

		/// <summary>
		/// Builds the skeleton from the loaded bundle, using objName as the object inside it.
		/// </summary>
		public virtual void Create( AssetBundleLoader loader, SpineUtility spine)
		{
			// スパイン構築時のデータを用意
			SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect( assetName, objName);
			spine.Create( SpineUtility.Load(sad,loader), string.Empty);
		}

		/// <summary>
		/// Plays anim once (no loop) and returns the track so the caller can hook its Complete
		/// event.
		/// </summary>
		public virtual Spine.TrackEntry StartAnimation(AssetBundleLoader loader, SpineUtility spine, string anim, List<UIScrollablePopupList> optionLists)
		{
			return spine.SetAnimation( anim, false);
		}

		/// <summary>
		/// Null means option popup idx is hidden by OnFinishSpineLoad.
		/// </summary>
		public virtual List<string> OptionList(int idx)
		{
			return null;
		}

		/// <summary>
		/// Index into OptionList(idx) that OnFinishSpineLoad selects first.
		/// </summary>
		public virtual int DefaultOptionIndex(int idx)
		{
			return 0;
		}
	}

	/// <summary>
	/// Cut-in whose illustration is replaced by the character chosen in the first option popup.
	/// </summary>
	class SpineCutinInfo : SpineInfo
	{
		public static readonly List<string> chars = new List<string>(){ "211000010","211000020","212000030","212000040","213000050","213000060","251000010"};
		/// <summary>
		/// Filled by AddAsset and empty before it runs.
		/// </summary>
		public List<string> sortedList = new List<string>();

		public SpineCutinInfo( string asset, string name, Vector3 pos, float scale = 1.0f) : base( asset, name, pos, scale)
		{
		}

		public override void AddAsset(AssetBundleLoader loader)
		{
			base.AddAsset(loader);

			// 使われていないデータがあるとエラーになるので、対象を定義してやる
			sortedList.Clear();
			var list = MonoSingleton<DataManager>.instance.AllCharacterMIds();
			// Ids are sorted as integers, so "9" comes before "10"; an id that is not a number
			// makes int.Parse throw.
			foreach( var v in list.OrderBy( l => int.Parse(l)))
			{
				var assetName = "cutin_char/" + v;
				long dataSize = MonoSingleton<AssetBundleManager>.instance.GetAssetBundleLength( assetName);
				// A bundle of length 0 is neither listed nor queued, so the options only offer
				// characters whose bundle can be loaded.
				if( dataSize == 0)
					continue;
				
				sortedList.Add(v);
				loader.Add(assetName);
			}
		}

		/// <summary>
		/// Rebuilds the skeleton on each play, then swaps the illustration for the chosen
		/// character.
		/// </summary>
		public override Spine.TrackEntry StartAnimation(AssetBundleLoader loader, SpineUtility spine, string anim, List<UIScrollablePopupList> optionLists)
		{
			var chara = optionLists[0].value;

			// スパイン構築時のデータを用意
			SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect( assetName, objName);
			spine.Create( SpineUtility.Load(sad,loader), string.Empty);

			// キャラクター画像の書き換え
			var tex = loader.LoadObject("cutin_char/" + chara, "char.png") as Texture2D;
			// Pivot (0.5, 0) puts the sprite's origin at its bottom centre.
			Sprite sprite = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height), new Vector2(0.5f,0.0f));
			var loader2 = new SpriteAttachmentLoader( sprite, Shader.Find( "Spine/SkeletonGhost"));
			// The same attachment goes into both the illust and illust_add slots.
			var attachment = loader2.NewRegionAttachment( null, sprite.name, string.Empty);
			spine.skeletonAnimation.skeleton.FindSlot( "illust").Attachment = attachment;
			spine.skeletonAnimation.skeleton.FindSlot( "illust_add").Attachment = attachment;

			return spine.SetAnimation( anim, false);
		}

		public override List<string> OptionList(int idx)
		{
			if( idx == 0)
				return sortedList;
			return null;
		}
	}



	/// <summary>
	/// Battle start variant with two characters: option popups 0 and 1 fill the illust_1 and
	/// illust_2 slots, with the sprites pivoted at their centre.
	/// </summary>
	class SpineBattleStart : SpineCutinInfo
	{
		public SpineBattleStart( string asset, string name, Vector3 pos, float scale = 1.0f) : base( asset, name, pos, scale)
		{
		}

		public override Spine.TrackEntry StartAnimation(AssetBundleLoader loader, SpineUtility spine, string anim, List<UIScrollablePopupList> optionLists)
		{
			var chara = optionLists[0].value;
			// スパイン構築時のデータを用意
			SpineUtility.SpineAssetDirect sad = new SpineUtility.SpineAssetDirect( assetName, objName);
			spine.Create( SpineUtility.Load(sad,loader), string.Empty);

			// キャラクター画像の書き換え
			var tex = loader.LoadObject("cutin_char/" + chara, "char.png") as Texture2D;
			Sprite sprite = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height), new Vector2(0.5f,0.5f));
			var loader2 = new SpriteAttachmentLoader( sprite, Shader.Find( "Spine/SkeletonGhost"));
			var attachment = loader2.NewRegionAttachment( null, sprite.name, string.Empty);
			spine.skeletonAnimation.skeleton.FindSlot("illust/illust_1").Attachment = attachment;

			chara = optionLists[1].value;
			tex = loader.LoadObject("cutin_char/" + chara, "char.png") as Texture2D;
			sprite = Sprite.Create( tex, new Rect( 0, 0, tex.width, tex.height),new Vector2(0.5f,0.5f));
			loader2 = new SpriteAttachmentLoader( sprite, Shader.Find( "Spine/SkeletonGhost"));
			attachment = loader2.NewRegionAttachment( null, sprite.name, string.Empty);
			spine.skeletonAnimation.skeleton.FindSlot("illust/illust_2").Attachment = attachment;

			return spine.SetAnimation( anim, false);
		}

		/// <summary>
		/// Both popups offer the entries of chars that also have a loaded bundle, in the order of
		/// chars.
		/// </summary>
		public override List<string> OptionList( int idx)
		{
			if( idx == 0 || idx == 1)
				return chars.Where( c => sortedList.Contains(c)).ToList();
			return null;
		}

		/// <summary>
		/// The second popup starts on the second character so the two sides differ, falling back to
		/// index 0 when only one character is available.
		/// </summary>
		public override int DefaultOptionIndex(int idx)
		{
			if( idx == 0)	return 0;
            if( idx == 1) return OptionList(1).Count > 1 ? 1 : 0;
			return 0;
		}
	}

	// Dictionary<debugName,asset/object of spine>
	private Dictionary<string,SpineInfo> listMenu = new Dictionary<string, SpineInfo>()
	{
		{"Battle Cutin",new SpineCutinInfo("cutin_motion/1", "skeleton", Vector3.zero)},
		{"QuestCursor",new SpineInfo("quest/play_cursor_1", "motion", Vector3.zero)},
		{"CharacterDetailBg",new SpineInfo("common/char_bg_effect_1", "motion", Vector3.zero)},
		{"QuestClear",new SpineInfo("quest/result/clear", "motion", Vector3.zero)},
		{"ClassUp",new SpineInfo("battle/result/classup", "classup", Vector3.zero)},
		{"RankUp",new SpineInfo("common/rankup", "rankup", Vector3.zero)},
		{"Battle Start",new SpineBattleStart("battle_start/1", "skeleton", Vector3.zero)},
		{"Battle Win",new SpineInfo("battle/result/win_1", "skeleton", Vector3.zero)},
		{"Battle Lose",new SpineInfo("battle/result/lose_1", "skeleton", Vector3.zero)},
		{"ShopDarknessEffect",new SpineInfo("home_bg/shop_dr_effect", "motion", Vector3.zero)},
	};

	/// <summary>
	/// main stays hidden until the background has loaded in OnLoadAsset.
	/// </summary>
	private void Awake()
	{
		main.gameObject.SetActive(false);
		uiCatcher.onPinch = OnPinch;
		uiCatcher.onDrag = OnDrag;

		debugLabel.text = string.Format("{0} x {1} {2}dpi", Screen.width, Screen.height, Screen.dpi);
	}
	
	/// <summary>
	/// The loading overlay shown here is hidden only in OnLoadAsset, after the response and the
	/// background load.
	/// </summary>
	private void OnStartScene(object param)
	{
		var service = new DefaultService();
		service.url = "debug/storyspine/";
		service.onRecieveResponse += OnReceiveResponse;
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	/// <summary>
	/// Server entries are keyed by their name; a name equal to a built-in key or to another entry
	/// makes Dictionary.Add throw.
	/// </summary>
	public void OnReceiveResponse(ProtocolServiceBase service)
	{
		var json = service.responseObject.param;
		object dmy;
		if( json.TryGetValue("list",out dmy))
		{
			foreach( var i in dmy as object[])
			{
				var si = new SpineInfo(loader,i as IDictionary<string,object> );
				listMenu.Add( si.name, si);
			}
		}

		// Menu items are listed in key order.
		foreach( var t in listMenu.OrderBy( x => x.Key))
		{
			spineList.items.Add( t.Key);
		}


		loader.Clear();
		loader.Add("battle_bg/battle_bg_1");
		// EventDelegate.Set replaces any earlier handler, so only OnLoadAsset runs for this load.
		EventDelegate.Set( loader.onLoad, OnLoadAsset);
		loader.Load();

	}
	
	public void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject( "battle_bg/battle_bg_1", "bg.png") as Texture2D;				
		
		main.gameObject.SetActive(true);
		
		MonoSingleton<SceneManager>.instance.HideLoading();
	}
	
	/// <summary>
	/// Hides the current spine and shows the loading overlay; entries without raw data load from
	/// bundles, the rest as files from the web.
	/// </summary>
	public void OnChangeSpineList()
	{
		var spineInfo = listMenu[spineList.value];
	
		spine.gameObject.SetActive(false);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		if( spineInfo.raw == null)
		{
			loader.Clear();
			spineInfo.AddAsset(loader);
			
			EventDelegate.Set( loader.onLoad, OnLoadSpineAsset);
			loader.Load();
		}
		else
		{
			// ストーリー読み込みは非同期で読み込む
			var files = new List<string>();
			files.Add( spineInfo.raw.atlas);
			files.Add( spineInfo.raw.json);
			if( !string.IsNullOrEmpty(spineInfo.raw.scale))
			{
				files.Add( spineInfo.raw.scale);
			}
			foreach( var v in spineInfo.raw.texs)
			{
				files.Add(v);
			}
			
			EventDelegate.Set( textLoader.onLoad, OnLoadTextAsset);
			// Files are fetched from "web/spine/" plus the entry's asset name and a slash.
			textLoader.LoadTextFiles("web/spine/" + spineInfo.assetName +"/", files);
		}
	}

	public void OnChangeVSpineList()
	{
	}

	/// <summary>
	/// Looks the entry up again from the popup's current value, so it assumes the selection has not
	/// changed while loading.
	/// </summary>
	public void OnLoadTextAsset()
	{
		var spineInfo = listMenu[spineList.value];

		// スパインアセットを構築
		spine.asset.textures.Clear();
		spine.asset.atlas = null;
		spine.asset.json = null;
		spine.asset.enable = false;
		spine.asset.baseScale = 1.0f;

		TextAssetEx ta;
		ta = textLoader.LoadObject( spineInfo.raw.atlas);
		if( ta != null)
			spine.asset.atlas = ta;
		ta = textLoader.LoadObject( spineInfo.raw.json);
		if( ta != null)
			spine.asset.json = ta;
		foreach( var v in spineInfo.raw.texs)
		{
			// A texture is named after the part before its first dot, e.g. "body.png" becomes
			// "body".
			var strs = v.Split( new char[]{'.'});
			ta = textLoader.LoadObject( v);
			if( ta != null)
			{
				// A 1x1 texture is created first; LoadImage resizes it to the decoded image.
				var tex = new Texture2D(1,1,TextureFormat.ARGB32,false);
				tex.LoadImage(ta.bytes);
				tex.name = strs[0];
				spine.asset.textures.Add(tex);
			}
		}
		if( !string.IsNullOrEmpty( spineInfo.raw.scale))
		{
			ta = textLoader.LoadObject( spineInfo.raw.scale);
			if( ta != null)
			{
				// If the scale file does not parse, baseScale stays at the 1.0 set above.
				try
				{
				spine.asset.baseScale = float.Parse( ta.text);
				}
				catch( Exception)
				{
				}
			}
		}

		spine.Create(string.Empty);

		OnFinishSpineLoad( spineInfo);
	}
	
	public void OnLoadSpineAsset()
	{
		var spineInfo = listMenu[spineList.value];
		spineInfo.Create( loader, spine);

		OnFinishSpineLoad( spineInfo);
	}

	/// <summary>
	/// Common end of both load paths: fills the popups, applies placement, then plays or waits for
	/// the button.
	/// </summary>
	private void OnFinishSpineLoad( SpineInfo info)
	{
		animationList.items.Clear();
		// Animations are listed in skeleton data order and the first is selected.
		foreach( var v in spine.skeletonAnimation.skeleton.Data.Animations)
		{
			animationList.items.Add( v.Name);
		}

		animationList.value = animationList.items[0];

		for( int i = 0;i < optionLists.Count;++i)
		{
			var list = info.OptionList(i);
			if( list != null)
			{
				optionLists[i].items = list;
				optionLists[i].value = optionLists[i].items[ info.DefaultOptionIndex(i)];
				optionLists[i].gameObject.SetActive(true);
			}
			else
			{
				optionLists[i].gameObject.SetActive(false);
			}
		}

		spine.transform.localPosition = info.pos;
		spine.transform.localScale = new Vector3( info.scale, info.scale, 1.0f);
		// The slider holds half the scale, e.g. scale 0.6 sets it to 0.3, matching the doubling in
		// OnChangeScale.
		scaleSlider.value = info.scale / 2.0f;
		scaleLabel.text = info.scale.ToString();
		currentSpineInfo = info;

		MonoSingleton<SceneManager>.instance.HideLoading();

		if( info.autoStart)
		{
			StartSpineAnimation(info);
		}
		else
		{
			button.isEnabled = true;
		}
	}
	
	/// <summary>
	/// While any popup is open, a press only closes the popups and does not play.
	/// </summary>
	public void OnPlay()
	{
		if(UIScrollablePopupList.isOpen)
		{
			ClosePopups();
		}
		else
		{
			StartSpineAnimation( listMenu[spineList.value]);
		}
	}


	/// <summary>
	/// The button stays disabled until OnComplete; the spine object is made visible again after
	/// OnChangeSpineList hid it.
	/// </summary>
	private void StartSpineAnimation( SpineInfo info)
	{
		button.isEnabled = false;
		spine.gameObject.SetActive(true);

		var track = info.StartAnimation( loader, spine, animationList.value, optionLists);

		track.Complete += OnComplete;
	}
	
	public void OnComplete( Spine.AnimationState state, int trackIndex, int loopCount)
	{
		button.isEnabled = true;		
	}
	
	/// <summary>
	/// Picking another animation re-enables play, even before the current one completes.
	/// </summary>
	public void OnChangeAnimationList()
	{
		button.isEnabled = true;
	}

	/// <summary>
	/// Each unit of scaleRate changes the scale by 0.05, clamped to scaleMin..scaleMax; e.g. scale
	/// 1.0 with rate 4 gives 1.2.
	/// </summary>
	public void OnPinch(float scaleRate)
	{
		//指定のGameObjectを取得
		var target = spine.gameObject.transform;
		
		//拡大率変化
		float next = target.localScale.x + scaleRate * 0.05f;
		
		//拡大率上下限チェック
		if (next < scaleMin)
		{
			next = scaleMin;
		}
		else if(scaleMax < next)
		{
			next = scaleMax;
		}
		
		//拡大率設定
		target.localScale = new Vector3( next, next, 1.0f);
		scaleSlider.value = next / 2.0f;
		scaleLabel.text = next.ToString();
	}

	/// <summary>
	/// The slider value is doubled, e.g. 0.02 becomes 0.04 and is then raised to scaleMin, 0.1; the
	/// slider itself is not moved back.
	/// </summary>
	public void OnChangeScale()
	{
		//拡大率変化
		float next = scaleSlider.value*2.0f;
		
		//指定のGameObjectを取得
		var target = spine.gameObject.transform;
		
		//拡大率上下限チェック
		if (next < scaleMin)
		{
			next = scaleMin;
		}
		else if(scaleMax < next)
		{
			next = scaleMax;
		}
		
		//拡大率設定
		target.localScale = new Vector3( next, next, 1.0f);
		scaleLabel.text = next.ToString();
	}

	/// <summary>
	/// The drag is multiplied by the current scale, so at scale 2 a drag of 10 moves the spine 20
	/// units.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
		var target = spine.gameObject.transform;
		float sc = target.localScale.x;
		var pos = target.localPosition;
		pos.x += delta.x * sc;
		pos.y += delta.y * sc;
		target.localPosition = pos;
	}

	public void OnChangeEasyTouch()
	{
		uiCatcher.EnableEasyTouch(easyTouchSwitch.value);
	}

	/// <summary>
	/// Makes this object receive presses that hit no widget, which is how OnPress gets called.
	/// </summary>
	void OnEnable()
	{
		UICamera.fallThrough = gameObject;
	}

	void OnDisable()
	{
		UICamera.fallThrough = null;
	}

	void OnPress(bool isDown)
	{
		if(isDown)
		{
			ClosePopups();
		}
	}

	/// <summary>
	/// Closes the spine, animation and every option popup.
	/// </summary>
	private void ClosePopups()
	{
		spineList.CloseSelf();
		animationList.CloseSelf();
		foreach( var v in optionLists)
		{
			v.CloseSelf();
		}
	}
}
