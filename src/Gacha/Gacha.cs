/*
 * Runs the gacha screen as one Unity component. It fetches the top data from "gacha/", builds a
 * wrapping carousel of gacha items with page toggles starting at a default gacha, and loads the
 * background, Spine and sound assets through one shared loader. After the confirm dialogs it sends
 * the execute request, then loads the result assets and plays the draw effect. It shows the result
 * view and finally rebuilds the carousel with Init. The loader is cleared and reused for each
 * phase, so the order is fixed: OnStartScene or reload, OnReceive, Init, OnLoadAsset; then
 * execute, OnReceiveGachaDone, OnLoadGachaResultAsset, OnTapMask, OnFinishedGachaEffect,
 * OnGachaResult, OnFinishedGachaResult and back to Init. Shared state such as gachaData,
 * centerItem, effectAction, seClips, nextGachaList and defaultGachaId carries data from one step
 * to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Commons;

namespace Gacha
{
	public class Gacha : MonoBehaviour
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private ImageLoader imageLoader;
		[SerializeField] private GameObject main;
		[SerializeField] private UITexture bgTexture;
		[SerializeField] private SpineUtility spine;
		[SerializeField] private GameObject itemPrefab;
		[SerializeField] private GameObject topView;
		[SerializeField] private GameObject topUI;

		[SerializeField] private GameObject tapMask;
		[SerializeField] private GachaAction actionView;
		[SerializeField] private GachaResult resultView;
		[SerializeField] private GachaRate rateView;
		[SerializeField] private GachaStamp stampView;
		[SerializeField] private GameObject errorPopup;
		[SerializeField] private UILabel errorMsg;
		[SerializeField] private GameObject gachaEffectObject;
		/// <summary>
		/// Is non-null only while a draw effect exists: OnTapMask creates it and
		/// OnFinishedGachaEffect destroys it and sets it back to null, so the null check in
		/// OnTapMask ignores taps during the effect.
		/// </summary>
		private GachaEffect gachaEffect;
		[SerializeField] private GameObject touchMark;
		[SerializeField] private GameObject iconPrefab;
		[SerializeField] private GameObject accePrefab;
		[SerializeField] private TutorialGuide tutorialGuide;
		[SerializeField] private ArrowButton leftArrow;
		[SerializeField] private ArrowButton rightArrow;
		[SerializeField] private GameObject pageToggleObject;
		[SerializeField] private UIGrid pagingGrid;
		[SerializeField] private GameObject viewPrefab;
		[SerializeField] private GameObject viewParent;
		[SerializeField] private LongTap effectSkip;

		[SerializeField] private GachaConfirm gachaConfirm;
		[SerializeField] private GachaRepeatConfirm gachaRepeatConfirm;
		[SerializeField] private SingleMaintenauncePopup maintePopup;
		[SerializeField] private GameObject selectErrorPopup;
		[SerializeField] private UILabel selectErrorPopuplabel;

		/// <summary>
		/// Filled in step by step with gachaItems in Init, one toggle per gacha; each toggle is
		/// named after its loop position.
		/// </summary>
		private List<UIToggle> pageToggles = new List<UIToggle>();
		private List<GachaListItem> gachaItems = new List<GachaListItem>();

		private GachaData.GachaTopData gachaData;

		/// <summary>
		/// Updated by OnCenter while the carousel is still moving, whereas currentGacha changes
		/// only once scrolling stops (OnFinished) or after a result; OnClickGachaExecute checks
		/// against currentGacha.
		/// </summary>
		private GachaListItem centerItem;
		private GachaListItem currentGacha;

		private GachaData.BootParam bootParam;
		private SpineUtility.SpineAsset spineAsset;

		/// <summary>
		/// gid of the gacha that Init puts at the first carousel slot; if no gacha has this gid,
		/// Init starts at list index 0.
		/// </summary>
		private int defaultGachaId;

		/// <summary>
		/// Destroyed and recreated on every Init, so rebuilding never leaves old items behind.
		/// </summary>
		private GameObject gachaListContainer;
		private UICenterOnChild centerOnChild;

		private const string bgSpineAssetName = "common_bg/spine/gacha";

		/// <summary>
		/// Built on the same loader in Awake and shared with the result view and the icons; its
		/// cache is cleared after each result.
		/// </summary>
		private BonusData.Loaders loaders;

		/// <summary>
		/// Set only by the STS_CHANGE_TABLE error; closing the error popup then fetches the gacha
		/// data again.
		/// </summary>
		private bool isReload;

		private CampaignVoice campaignVoice;
		/// <summary>
		/// Once true, OnReceive never creates a CampaignVoice again, so the voice plays at most
		/// once for the life of this component.
		/// </summary>
		private bool isPlayedCampaignVoice;

		[SerializeField] private GachaAfterAction gachaAfterAction;
		#region
		/// <summary>
		/// Holds the server's effect options for the latest draw; OnReceiveGachaDone fills it and
		/// OnTapMask copies it into the GachaEffect.
		/// </summary>
		sealed class EffectAction
		{
			public int pickupIdx = -1;
			public int monoType = 0;//紋章演出
			public int chargeType = 0;//チャージ演出
			public int seedChange = 0;
			public bool revive = false;//ガチャ蘇生演出
			public int reviveType = 0;
			public bool monoVoice = false;
			public bool monoCutin = false;
			public bool seedVoice = false;

			public List<int> extendSoundIds = new List<int>();


			/// <summary>
			/// Reads the optional "effect" dictionary of the execute response. Each value goes
			/// through ToString and int.Parse, so numbers and numeric strings both work; a key that
			/// is absent keeps the value given above.
			/// </summary>
			public void Set(IDictionary<string, object> data)
			{
				this.monoType = 0;
				this.chargeType = 0;
				this.pickupIdx = -1;
				this.revive = false;
				this.reviveType = 0;
				this.monoVoice = false;
				this.monoCutin = false;
				this.seedVoice = false;
				this.extendSoundIds.Clear();

				object obj;
				if (data.TryGetValue("effect", out obj) == true)
				{
					var effect = obj as IDictionary<string, object>;
					{
						if (effect.TryGetValue("mtype", out obj) == true)
						{
							this.monoType = int.Parse(obj.ToString());
						}
						if (effect.TryGetValue("ctype", out obj) == true)
						{
							this.chargeType = int.Parse(obj.ToString());
						}
						if (effect.TryGetValue("pickup", out obj) == true)
						{//ピックアップ演出番号
							this.pickupIdx = int.Parse(obj.ToString());
						}
						if (effect.TryGetValue("seedchg", out obj) == true)
						{
							this.seedChange = int.Parse(obj.ToString());
						}
						if (effect.TryGetValue("revive", out obj) == true)
						{
							// Only the value 1 counts as true; for example "2" or "0" gives false,
							// and the same holds for mvoice, mcutin and seedvoice.
							this.revive = Int32.Parse(obj.ToString()) == 1;
						}
						if (effect.TryGetValue("revivetype", out obj) == true)
						{
							this.reviveType = Int32.Parse(obj.ToString());
						}
						if (effect.TryGetValue("mvoice", out obj) == true)
						{
							this.monoVoice = Int32.Parse(obj.ToString()) == 1;
						}
						if (effect.TryGetValue("mcutin", out obj) == true)
						{
							this.monoCutin = Int32.Parse(obj.ToString()) == 1;
						}
						if (effect.TryGetValue("seedvoice", out obj) == true)
						{
							this.seedVoice = Int32.Parse(obj.ToString()) == 1;
						}

						// Extra sound ids for this draw: OnReceiveGachaDone queues them under
						// "se/<id>" and OnLoadGachaResultAsset stores the clips in seClips.
						if (effect.TryGetValue("seids", out obj) == true)
						{
							var array = obj as object[];
							foreach (var id in array)
							{
								this.extendSoundIds.Add(int.Parse(id.ToString()));
							}
						}
					}
				}
			}
		}

		private EffectAction effectAction = new EffectAction();

		/// <summary>
		/// Sounds that Init queues on every load as "se/&lt;id&gt;"; OnLoadAsset caches each clip
		/// once and also registers 514 as a BGM under the name "514".
		/// </summary>
		readonly List<int> effectSoundIds = new List<int>(new int[] {
			25, 124, 127, 130, 514, 515,//基本
			600,//激レアムーン演出鳴り物
			601,//激レアムーン演出効果音1
			602,//激レアムーン演出効果音2
			603,//激レアムーン演出効果音3
			604,//激レアムーン演出効果音4
			605,//激レアムーン演出効果音5
			606,//激レアムーン演出効果音6
			607,//激レアムーン演出効果音7
			608,//激レアムーン演出効果音8
			609,//激レアムーン演出効果音9
			610,//激レアムーン演出効果音10
			611,//激レアムーン演出効果音11
			10002
		});

		/// <summary>
		/// Clip cache keyed by sound id; OnPlaySE plays only ids found here. Preloaded ids are
		/// added once, while extended ids are overwritten on each draw.
		/// </summary>
		private Dictionary<int, AudioClip> seClips = new Dictionary<int, AudioClip>();

		#endregion
		/// <summary>
		/// Keeps the main view hidden until OnLoadAsset has applied the first set of assets.
		/// </summary>
		void Awake()
		{
			this.loaders = new BonusData.Loaders(this.loader);

			main.gameObject.SetActive(false);
		}

		/// <summary>
		/// A missing parameter, or one of another type, falls back to a BootParam with defaultId 0,
		/// so the carousel starts at the first gacha; the reply goes to OnReceive.
		/// </summary>
		public void OnStartScene(object param)
		{
			this.bootParam = param as GachaData.BootParam;
			if (this.bootParam == null)
			{
				this.bootParam = new GachaData.BootParam(0);
				this.bootParam.defaultId = 0;
			}

			this.defaultGachaId = this.bootParam.defaultId;

			MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton(Footer.TYPE.GACHA);

			var service = new ProtocolService.DefaultService();
			service.url = "gacha/";
			service.onRecieveResponse += OnReceive;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// Parses the top data and the tutorial state, then creates a campaign voice only when no
		/// first-run guide is due, none has played yet and "cpvoice" is present; otherwise it
		/// clears it. Init follows.
		/// </summary>
		internal void OnReceive(ProtocolService.ProtocolServiceBase service)
		{
			IDictionary<string, object> r = service.responseObject.param;

			gachaData = new GachaData.GachaTopData(r);

			this.tutorialGuide.ParseFirstGuide(this.loader, r);

			object obj;
			if (this.tutorialGuide.isFirstGuide == false
			    && this.isPlayedCampaignVoice == false
			    && r.TryGetValue("cpvoice", out obj) == true)
			{
				this.campaignVoice = new CampaignVoice(Footer.TYPE.GACHA, obj as IDictionary<string, object>);
			}
			else
			{
				this.campaignVoice = null;
			}

			this.Init();
		}

		//リロード対応
		public void OnRelodeGacha()
		{
			var service = new ProtocolService.DefaultService();
			service.url = "gacha/";
			service.onRecieveResponse += OnReceive;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		/// <summary>
		/// After a draw, OnFinishedGachaResult passes the server's new list, which replaces
		/// gachaList; null keeps the current list.
		/// </summary>
		private void Init(List<GachaData.Gacha> list = null)
		{
			if (list != null)
			{
				this.gachaData.gachaList = list;
			}

			// The loader is shared by all phases, so entries from an earlier load are dropped
			// before this load's assets are queued.
			this.loader.Clear();
			this.loader.Add(Commons.AssetBundleNameUtility.GetBackGroundTexture(this.gachaData.bgTextureId, this.gachaData.collaboId));
			this.loader.Add(bgSpineAssetName);
			// The guide assets and the campaign voice assets exclude each other, in the same order
			// of priority that OnLoadAsset uses to start them.
			if (this.tutorialGuide.isFirstGuide == true)
			{
				this.tutorialGuide.AddNaviAsset(this.loader);
			}
			else if (this.campaignVoice != null)
			{
				this.campaignVoice.AddAsset(this.loader);
			}

			if (gachaListContainer != null)
			{
				GameObject.DestroyImmediate(gachaListContainer);
			}

			gachaListContainer = NGUITools.AddChild(viewParent, viewPrefab);
			this.centerOnChild = gachaListContainer.GetComponentInChildren<UICenterOnChild>();
			var wrapContent = this.centerOnChild.GetComponent<UIWrapContent>();
			// NGUI's UIWrapContent treats equal minIndex and maxIndex as having no index limit, so
			// the item list wraps around endlessly.
			wrapContent.minIndex = 0;
			wrapContent.maxIndex = 0;

			this.centerOnChild.onCenter = this.OnCenter;
			this.centerOnChild.onFinished = this.OnFinished;

			NGUITools.DestroyChildren(this.pagingGrid.transform);

			this.gachaItems.Clear();
			this.pageToggles.Clear();

			// Looks for the first gacha whose gid matches defaultGachaId; if none matches, start
			// stays 0.
			var start = 0;
			for (int i = 0; i < gachaData.gachaList.Count; i++)
			{
				if (this.gachaData.gachaList[i].gid == this.defaultGachaId)
				{
					start = i;
					break;
				}
			}

			// Builds the items in rotated order: slot i shows gachaList[(start + i) % Count]. For
			// example, with 4 gachas and the default at index 2, the slots show indexes 2, 3, 0,
			// 1, while the toggles are named "0" to "3" by slot.
			for (int i = 0; i < this.gachaData.gachaList.Count; i++)
			{
				//注目page
				var data = this.gachaData.gachaList[start];

				var obj = NGUITools.AddChild(this.pagingGrid.gameObject, this.pageToggleObject);
				obj.name = i.ToString();
				var toggle = obj.GetComponent<UIToggle>();
				this.pageToggles.Add(toggle);

				obj = NGUITools.AddChild(centerOnChild.gameObject, this.itemPrefab);
				var item = obj.GetComponent<GachaListItem>();
				item.Init(i, start, data, this.OnClickImage, this.ShowGachaConfirm, imageLoader, loader);
				item.onClickStamp = this.OnClickStamp;
				this.gachaItems.Add(item);

				start = (start + 1) % this.gachaData.gachaList.Count;
			}

			this.imageLoader.Load();

			foreach (var id in effectSoundIds)
			{
				loader.Add("se/" + id.ToString());
			}

			// Set replaces any earlier onLoad handler, so only OnLoadAsset runs when everything
			// queued above has loaded.
			EventDelegate.Set(loader.onLoad, this.OnLoadAsset);
			loader.Load(true);
		}

		/// <summary>
		/// Runs once the load started in Init completes: it applies the assets, shows the main
		/// view, lays out the carousel, caches the sounds, hides the loading screen and then starts
		/// either the guide or the campaign voice.
		/// </summary>
		public void OnLoadAsset()
		{
			// Removes the handler so the later result-asset load does not run this method again.
			this.loader.onLoad.Clear();
			this.bgTexture.mainTexture = this.loader.LoadObject(Commons.AssetBundleNameUtility.GetBackGroundTexture(this.gachaData.bgTextureId, this.gachaData.collaboId), "bg.png") as UnityEngine.Texture2D;
			foreach (var item in this.gachaItems)
			{
				item.OnLoadAsset(this.loader, this.imageLoader);
			}

			this.tutorialGuide.OnLoadFirstGuide(this.loader, false);

			this.main.gameObject.SetActive(true);
			{
				var wrapContent = this.centerOnChild.GetComponent<UIWrapContent>();
				// Re-sorts and wraps the items that Init just created, then lays out the toggle
				// grid and the item grid.
				wrapContent.SortBasedOnScrollMovement();
				wrapContent.WrapContent();

				this.pagingGrid.Reposition();
				this.centerOnChild.GetComponent<UIGrid>().Reposition();
				this.gachaListContainer.GetComponentInChildren<SwipeSound>().StartIndex = 0;

				// The background Spine is created on the first load only; later rebuilds keep the
				// existing one.
				if (this.spine.created == false)
				{
					this.spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect(bgSpineAssetName, "motion"), loader), "gacha_back", null, -1);
				}

				foreach (var id in effectSoundIds)
				{
					// Ids already cached are skipped, so each rebuild after a draw neither adds
					// duplicates nor registers 514 as a BGM again; clips that fail to load are not
					// cached.
					if (this.seClips.ContainsKey(id) == false)
					{
						var clip = loader.LoadObject("se/" + id.ToString(), id.ToString()) as AudioClip;
						if (clip != null)
						{
							this.seClips.Add(id, clip);
							if (id == 514)
							{
								MonoSingleton<SoundManager>.instance.RegistBGM(id.ToString(), clip, false);
							}
						}
					}
				}

				MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
				if (this.tutorialGuide.isFirstGuide == true)
				{
					this.tutorialGuide.StartFirstGuide(0, false);
				}
				else if (this.campaignVoice != null)
				{
					this.campaignVoice.OnLoadAsset(this.loader, true);
					this.isPlayedCampaignVoice = true;
				}
			}
		}

		public void OnRemoveScene()
		{
			// Removes the BGM that OnLoadAsset registered under the name "514".
			MonoSingleton<SoundManager>.instance.UnRegistBGM("514");
		}

		/// <summary>
		/// Only announcements of type WEBVIEW open a scene; a null announcement or any other type
		/// does nothing.
		/// </summary>
		private void OnClickImage(GachaData.Gacha data)
		{
			if (data.announce == null)
			{
				return;
			}

			switch (data.announce.type)
			{
				case AnnounceData.TYPE.WEBVIEW:
					var param = new AnnounceWebView.BootParam();
					param.url = data.announce.url;
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.AnnounceWebView, param);
					break;
			}
		}

		private void OnClickStamp(GachaData.Gacha data)
		{
			this.stampView.Show(data);
		}

		/// <summary>
		/// Called by UICenterOnChild when an item snaps to the centre; it marks that item's page
		/// toggle through its DataIndex. A null object is ignored.
		/// </summary>
		public void OnCenter(GameObject obj)
		{
			if (obj != null)
			{
				var item = obj.GetComponent<GachaListItem>();
				this.centerItem = item;
				this.pageToggles[item.DataIndex].value = true;
			}
		}

		public void OnFinished()
		{
			//中央で止まったら転写
			if (this.centerItem != null)
			{
				this.SetCurrentGachaInfo(this.centerItem);
			}
		}

		/// <summary>
		/// Wraps around: with 5 items, Prev from Index 0 targets item 4.
		/// </summary>
		public void OnClickPrevButton()
		{
			if (this.centerItem != null)
			{
				int target = this.centerItem.Index - 1;
				if (target < 0)
				{
					target = this.gachaItems.Count - 1;
				}
				this.centerOnChild.CenterOn(this.gachaItems[target].gameObject.transform);
			}
		}

		public void OnClickNextButton()
		{
			if (this.centerItem != null)
			{
				// Wraps around: Next from the last index goes back to 0.
				int target = this.centerItem.Index + 1;
				if (target >= this.gachaItems.Count)
				{
					target = 0;
				}
				this.centerOnChild.CenterOn(this.gachaItems[target].gameObject.transform);
			}
		}

		/// <summary>
		/// The toggle name is the slot number set in Init; the method centres the first item whose
		/// DataIndex matches it.
		/// </summary>
		public void OnClickItemToggle(GameObject obj)
		{
			int index = int.Parse(obj.name);
			foreach (var item in gachaItems)
			{
				if (index == item.DataIndex)
				{
					centerOnChild.CenterOn(item.gameObject.transform);
					break;
				}
			}
		}

		/// <summary>
		/// Records the item whose gid OnClickGachaExecute checks against the open confirm dialog.
		/// </summary>
		private void SetCurrentGachaInfo(GachaListItem item, bool updateFlg = false)
		{
			currentGacha = item;
		}

		private void DisableCollider(GameObject obj)
		{
			var col = obj.GetComponent<BoxCollider>();
			col.enabled = false;
		}

		/// <summary>
		/// A select gacha with mid 0 shows an error naming the character or accessory category
		/// instead of any confirm. Otherwise repeat is reset to 1, and repeatable gachas go to the
		/// repeat chooser first.
		/// </summary>
		private void ShowGachaConfirm(GachaData.GachaTable data)
		{
			//選択しているレア度のカード・アクセサリーが全て所持済みの場合
			if (data.gacha.selectGacha != null && data.gacha.selectGacha.mid == 0)
			{
				this.selectErrorPopup.SetActive(true);
				var s = Localization.Get(data.gacha.selectGacha.category == BonusData.ITEMCATEGORY.CARD ? "CMN_CHARACTER" : "CMN_ACCESSORY");
				this.selectErrorPopuplabel.text = Localization.Format("GACHA_EXECUTE_SELECT_CARD_FORMAT", s);
				return;
			}

			data.repeat = 1;
			if (data.isRepeat)
			{
				this.gachaRepeatConfirm.Show(data);
			}
			else
			{
				this.OpenGachaConfirm(data);
			}
		}

		public void CloseGachaRepeatConfirm()
		{
			this.gachaRepeatConfirm.Hide();
		}

		/// <summary>
		/// The button name is the repeat count; for example a button named "10" sets repeat to 10,
		/// which later multiplies the cost sent in OnClickGachaExecute.
		/// </summary>
		public void OnSelectedRepeat(GameObject btn)
		{
			this.CloseGachaRepeatConfirm();
			var data = this.gachaRepeatConfirm.Data;
			data.repeat = int.Parse(btn.name);
			this.OpenGachaConfirm(data);
		}

		/// <summary>
		/// With the pre-confirm flag set, the data is stored in gachaConfirm before the request,
		/// because the response handler reads it back through GetData. An "errurl" reply opens a
		/// web view instead of the dialog.
		/// </summary>
		private void OpenGachaConfirm(GachaData.GachaTable data)
		{
			//pre_confirmフラグ確認
			if (data.gacha.isPreConfirm == true)
			{
				gachaConfirm.SetData(data);

				var service = new ProtocolService.DefaultService();
				service.url = "gacha/execute/confirm/";
				service.request.param.Add("gid", data.gid);
				service.onRecieveResponse += (response) =>
				{
					var param = response.responseObject.param;

					MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);

					object errUrl;
					if (param.TryGetValue("errurl", out errUrl))
					{
						//エラー表示
						var obj = new CommonWebView.BootParam(CommonWebView.TYPE.NONE, 0, 0, null, null);
						obj.directUrl = errUrl.ToString();
						if (param.TryGetValue("title", out errUrl))
						{
							obj.title = errUrl.ToString();
						}
						MonoSingleton<SceneManager>.instance.AddScene(SceneId.CommonWebView, obj);
					}
					else
					{
						this.gachaConfirm.Show(this.gachaData, this.gachaConfirm.GetData(), imageLoader);
					}
				};
				service.isLoading = false;
				ProtocolManager.Request(service);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			}
			else
			{
				gachaConfirm.Show(this.gachaData, data, imageLoader);
			}
		}


		public void CloseGachaConfirm()
		{
			this.gachaConfirm.Hide();
		}

		/// <summary>
		/// Returns without sending anything, and without closing the dialog, when there is no
		/// confirm data or its gid differs from currentGacha's.
		/// </summary>
		public void OnClickGachaExecute()
		{
			GachaData.GachaTable table = this.gachaConfirm.GetData();
			if (table == null || table.gid != this.currentGacha.Data.gid)
			{
				return;
			}

			//今は一律gachaのみで対応。
			var service = new ProtocolService.DefaultService();
			service.url = "gacha/execute/";
			service.request.param.Add("gid", table.gid);
			service.request.param.Add("gacha_type", (int)table.gachaType);
			service.onRecieveResponse += OnReceiveGachaDone;

			// The request is sent only when limitNum is 0 or count is within limitNum; for example
			// limitNum 3 and count 4 sends nothing and the dialog just closes.
			if (table.limitNum == 0 || table.count <= table.limitNum)
			{
				service.request.param.Add("tid", table.tid);
				service.request.param.Add("cost_category", (int)table.payType);
				service.request.param.Add("cost_id", table.payId);
				// Total cost is the unit price times the repeat count, for example 300 × 10 =
				// 3000.
				service.request.param.Add("cost_num", table.priceNow * table.repeat);
				service.request.param.Add("repeat", table.repeat);
				//選択
				if (table.gacha.selectGacha != null)
				{
					service.request.param.Add("selmid", table.gacha.selectGacha.mid);
				}

				service.isLoading = false;
				ProtocolManager.Request(service);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}

			this.CloseGachaConfirm();
		}

		public void CloseSelectErrorPopup()
		{
			this.selectErrorPopup.SetActive(false);
		}

		/// <summary>
		/// Gacha list sent back by a successful draw; OnFinishedGachaResult passes it to Init, and
		/// null there keeps the current list.
		/// </summary>
		private List<GachaData.Gacha> nextGachaList = null;

		/// <summary>
		/// Handles the execute reply. Success queues effect sounds, result assets and illustrations
		/// and then loads them. Failures show a message popup, the shop popup or the maintenance
		/// handling. A missing status becomes STS_NOSTATUS and gets the default error text.
		/// </summary>
		public void OnReceiveGachaDone(ProtocolService.ProtocolServiceBase service)
		{
			// Both values are reset first, so after a failure a reload starts at the first gacha
			// with the server's current list.
			nextGachaList = null;
			this.defaultGachaId = 0;

			IDictionary<string, object> result = service.responseObject.param;
			object value;
			GachaData.EXESTATUS stsResult = GachaData.EXESTATUS.STS_NOSTATUS;


			// status 取得
			if (result.TryGetValue("status", out value) == true)
			{
				stsResult = (GachaData.EXESTATUS)int.Parse(value.ToString());
			}

			this.loader.Clear();

			// 成功だったら次へ/
			if (stsResult == GachaData.EXESTATUS.STS_SUCCESS)
			{
				var gacha = this.gachaConfirm.GetData();

				//現在のガチャをデフォルトに設定
				this.defaultGachaId = gacha.gid;

				// Res Load
				// param
				if (result.TryGetValue("param", out value) == true && this.centerItem != null)
				{
					var param = value as IDictionary<string, object>;
					//gacha_list
					if (param.TryGetValue("gacha_list", out value) == true)
					{
						this.nextGachaList = new List<GachaData.Gacha>();

						// Each parsed gacha receives a counter that starts at 1.
						var count = 1;
						var array = value as object[];
						foreach (var element in array)
						{
							this.nextGachaList.Add(new GachaData.Gacha(count, element as IDictionary<string, object>));
							count++;
						}
					}

					// nextgid
					if (param.TryGetValue("nextgid", out value) == true)
					{
						var nextGachaId = int.Parse(value.ToString());
						if (0 < nextGachaId)
						{
							this.defaultGachaId = nextGachaId;
						}
					}
				}

				// afterActionInfo
				if (result.TryGetValue("after_action_info", out value) == true)
				{
					this.gachaAfterAction.Init(value as IDictionary<string, object>);
				}

				//演出
				this.effectAction.Set(result);
				foreach (var id in this.effectAction.extendSoundIds)
				{
					loader.Add("se/" + id.ToString());
				}

				var mode = gacha.gachaType;
				// A repeat above 1 forces MULTI, for example a single-type gacha drawn 10 times
				// loads its result assets as a multi draw.
				if (1 < gacha.repeat)
				{
					mode = GachaData.GACHATYPE.MULTI;
				}

				resultView.AddAssets(mode, this.loaders, result);

				// Queues one illustration bundle per result entry, equipment under "accs_illust/"
				// and all others under "char_illust/"; OnTapMask later reads "N.png" from the same
				// names.
				foreach (var data in resultView.dataList)
				{
					if (data.category == BonusData.ITEMCATEGORY.EQUIPMENT)
					{
						this.loader.Add("accs_illust/" + data.mid);
					}
					else
					{
						this.loader.Add("char_illust/" + data.mid);
					}
				}

				// The loading screen stays up; OnLoadGachaResultAsset hides it only after the
				// footer animation ends.
				EventDelegate.Set(this.loader.onLoad, this.OnLoadGachaResultAsset);
				this.loader.Load(true);
			}
			else // エラー処理
			{
				switch (stsResult)
				{
					case GachaData.EXESTATUS.STS_NOGRAN:
						errorMsg.text = Localization.Get("GHA_ERR_NOGRAN");
						break;
					case GachaData.EXESTATUS.STS_NOCOIN:
						MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
						MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
						// Coin shortage returns early, so neither the error popup nor the coin
						// update below runs.
						return;
					case GachaData.EXESTATUS.STS_NOITEM:
						errorMsg.text = Localization.Get("GHA_ERR_NOITEM");
						break;
					case GachaData.EXESTATUS.STS_TIMEERROR:
						errorMsg.text = Localization.Get("GHA_ERR_TIMEERROR");
						break;
					case GachaData.EXESTATUS.STS_MAINTENANCE:
						// メンテナンス中だった場合
						if (result.TryGetValue("mainte", out value) == true)
						{
							this.maintePopup.Show(value as IDictionary<string, object>);
						}
						else
						{
							MonoSingleton<SceneManager>.instance.AddScene(SceneId.Error, new ProtocolService.DefaultService()
							{
								resultCode = ProtocolResultCode.None,
								errorCode = ErrorCode.GACHA_NODATA_MAINTENANCE.ToText()
							});
						}
						MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
						return;
					case GachaData.EXESTATUS.STS_CHANGE_TABLE:
						errorMsg.text = Localization.Get("GHA_ERR_CHANGE_TABLE");
						// Closing the error popup will then reload the gacha data through
						// OnRelodeGacha.
						isReload = true;
						break;
					default:
						errorMsg.text = Localization.Get("GHA_ERR_DEF");
						break;
				}

				errorPopup.gameObject.SetActive(true);
				MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			}

			{
				//コイン枚数取得
				var free = 0;
				var paid = 0;
				if (result.TryGetValue("free_coin", out value) == true)
				{
					free = int.Parse(value.ToString());
				}
				if (result.TryGetValue("paid_coin", out value) == true)
				{
					paid = int.Parse(value.ToString());
				}
				this.gachaData.UpdateCoinNum(free, paid);
			}
		}

		/// <summary>
		/// Hides the top UI, the Spine background, the header and the footer. The tap mask appears
		/// only when the footer animation ends, so the first tap cannot come while the footer is
		/// still moving.
		/// </summary>
		public void OnLoadGachaResultAsset()
		{
			this.loader.onLoad.Clear();
			this.resultView.OnLoadAssets(this.gachaData, this.loaders);

			foreach (var id in this.effectAction.extendSoundIds)
			{
				var clip = loader.LoadObject("se/" + id.ToString(), id.ToString()) as AudioClip;
				// Extended clips overwrite any earlier clip with the same id, so each draw plays
				// its own sounds.
				if (this.seClips.ContainsKey(id))
				{
					this.seClips[id] = clip;
				}
				else
				{
					this.seClips.Add(id, clip);
				}
			}

			this.topUI.SetActive(false);
			this.spine.gameObject.SetActive(false);

			//フッターが余裕持たせて自動で隠れる時間まで待つ
			var footerAnim = MonoSingleton<SceneManager>.instance.GetFooter()._anim;
			// The handler clears onFinished itself, so it runs once; it is added before HideFooter
			// so that it catches the end of that animation.
			EventDelegate.Add(footerAnim.onFinished, () =>
			{
				footerAnim.onFinished.Clear();

				this.tapMask.SetActive(true);
				this.touchMark.SetActive(true);
				MonoSingleton<SoundManager>.instance.StopBGM(true, 1f);
				MonoSingleton<SceneManager>.instance.HideLoading(0, false);
			}
			);
			MonoSingleton<SceneManager>.instance.HideHeader(true);
			MonoSingleton<SceneManager>.instance.HideFooter(true);
		}

		/// <summary>
		/// Builds a GachaEffect only if none exists. For every result entry it adds an
		/// illustration, a hidden icon, a type, a rarity, a seed and a frame, all in dataList
		/// order, so index k of each list describes the same result.
		/// </summary>
		public void OnTapMask()
		{
			if (this.gachaEffect == null)
			{
				this.topView.SetActive(false);
				this.touchMark.SetActive(false);

				this.gachaEffect = NGUITools.AddChild(this.gameObject, gachaEffectObject).GetComponent<GachaEffect>();
				gachaEffect._gachaTypeList = new List<GachaEffect.GachaType>();
				gachaEffect._gachaRarityList = new List<GachaEffect.GachaRarity>();
				gachaEffect._seedTypeList = new List<GachaEffect.SeedType>();
				gachaEffect._frameTypeList = new List<GachaEffect.FrameType>();

				foreach (var resultData in resultView.dataList)
				{
					if (resultData.category == BonusData.ITEMCATEGORY.EQUIPMENT)
					{
						var ill = loader.LoadObject("accs_illust/" + resultData.mid, "N.png") as UnityEngine.Texture2D;
						gachaEffect.characterIllust.Add(ill);

						var accsCharIcn = NGUITools.AddChild(this.gachaEffect._basePanel.gameObject, accePrefab).GetComponent<AccessoryIconBase>();
						var accsCharIcnData = new AccessoryIconBase.Data();
						accsCharIcnData.mid = resultData.mid;
						accsCharIcnData.rare = resultData.rare;
						accsCharIcnData.awake = 0;

						accsCharIcn.Init(accsCharIcnData, this.loaders.accsAsset, null);
						accsCharIcn.gameObject.SetActive(false); //Add前にOFFにしてget_activeしたとき整合性をとる
						this.gachaEffect.characterIcon.Add(accsCharIcn.gameObject);

						this.gachaEffect._gachaTypeList.Add(GachaEffect.GachaType.Accessary);
					}
					else
					{
						var ill = loader.LoadObject("char_illust/" + resultData.mid, "N.png") as UnityEngine.Texture2D;
						gachaEffect.characterIllust.Add(ill);

						var charader = NGUITools.AddChild(this.gachaEffect._basePanel.gameObject, iconPrefab).GetComponent<PlainCharacterIcon>();
						charader.Init(resultData, this.loaders.iconAsset);
						charader.gameObject.SetActive(false); //Add前にOFFにしてget_activeしたとき整合性をとる
						this.gachaEffect.characterIcon.Add(charader.gameObject);

						this.gachaEffect._gachaTypeList.Add(GachaEffect.GachaType.Character);
					}

					this.gachaEffect._gachaRarityList.Add(this.ConvertRarity(resultData.rare));
					this.gachaEffect._seedTypeList.Add(this.ConvertSeed(resultData.seed));
					this.gachaEffect._frameTypeList.Add(this.ConvertFrame(resultData.frame));
				}

				gachaEffect.onFinished = OnFinishedGachaEffect;
				gachaEffect.onPlayBGM = this.OnPlayBGM;
				gachaEffect.onPlaySE = this.OnPlaySE;

				this.gachaEffect._count = resultView.dataList.Count;
				// A zero for monoType or chargeType leaves the GachaEffect's own default
				// untouched.
				if (this.effectAction.monoType != 0)
				{
					this.gachaEffect._playType = this.ConvertPlayType(this.effectAction.monoType);
				}
				if (this.effectAction.chargeType != 0)
				{
					this.gachaEffect._chargeType = this.ConvertChargeType(this.effectAction.chargeType);
				}
				this.gachaEffect._isAuge = this.effectAction.revive;
				if (this.effectAction.revive)
				{
					this.gachaEffect._revivalType = this.ConvertReviveType(this.effectAction.reviveType);
				}
				// The pickup index is passed on only when it was sent (0 or more) and seedChange
				// is positive.
				if (0 <= this.effectAction.pickupIdx && 0 < this.effectAction.seedChange)
				{
					this.gachaEffect._augeSeedNum = this.effectAction.pickupIdx;
				}
				this.gachaEffect._isMonolithVoice = this.effectAction.monoVoice;
				this.gachaEffect._isMonolithCutIn = this.effectAction.monoCutin;
				this.gachaEffect._isSeedVoice = this.effectAction.seedVoice;

				gachaEffect.gameObject.SetActive(true);
				// The long-tap skip appears together with the effect and is hidden again in
				// OnFinishedGachaEffect.
				this.effectSkip.gameObject.SetActive(true);
			}
		}

		public void OnEffectSkip()
		{
			this.OnFinishedGachaEffect();
		}

		/// <summary>
		/// Maps the rarity name to an effect rarity; any name not listed becomes N.
		/// </summary>
		private GachaEffect.GachaRarity ConvertRarity(int rarity)
		{
			var rarityStr = CommonAtlasSprite.CharRarityName(rarity);
			switch (rarityStr)
			{
				case "N": return GachaEffect.GachaRarity.N;
				case "HN": return GachaEffect.GachaRarity.HN;
				case "R": return GachaEffect.GachaRarity.R;
				case "UR": return GachaEffect.GachaRarity.UR;
				case "GOD": return GachaEffect.GachaRarity.GOD;
			}
			return GachaEffect.GachaRarity.N;
		}

		/// <summary>
		/// 紋章演出用の属性判定
		/// </summary>
		private GachaEffect.PlayType ConvertPlayType(int monoType)
		{
			switch (monoType)
			{
				case 1: return GachaEffect.PlayType.Blue;
				case 2: return GachaEffect.PlayType.Red;
				case 3: return GachaEffect.PlayType.Rainbow;
			}

			// Unknown values fall back to Blue; OnTapMask never calls this with 0.
			return GachaEffect.PlayType.Blue;
		}

		/// <summary>
		/// チャージ演出用の属性判定
		/// </summary>
		private GachaEffect.ChargeType ConvertChargeType(int chargeType)
		{
			switch (chargeType)
			{
				case 1: return GachaEffect.ChargeType.Low;
				case 2: return GachaEffect.ChargeType.Blue;
				case 3: return GachaEffect.ChargeType.Yellow;
				case 4: return GachaEffect.ChargeType.Red;
				case 5: return GachaEffect.ChargeType.Rainbow;
			}

			// Unknown values fall back to Low.
			return GachaEffect.ChargeType.Low;
		}

		private GachaEffect.SeedType ConvertSeed(int seed)
		{
			switch (seed)
			{
				case 1: return GachaEffect.SeedType.Default;
				case 2: return GachaEffect.SeedType.Silver;
				case 3: return GachaEffect.SeedType.Gold;
				case 4: return GachaEffect.SeedType.Rainbow;
			}

			// Unknown values, including 0, fall back to Default.
			return GachaEffect.SeedType.Default;
		}

		private GachaEffect.FrameType ConvertFrame(int frame)
		{
			// Only 1 gives the rainbow frame; all other values give Default.
			if (frame == 1)
			{
				return GachaEffect.FrameType.Rainbow;
			}
			return GachaEffect.FrameType.Default;
		}

		private GachaEffect.RevivalType ConvertReviveType(int type)
		{
			// Only type 1 selects Miku; every other value selects Auge.
			if (type == 1)
			{
				return GachaEffect.RevivalType.Miku;
			}

			return GachaEffect.RevivalType.Auge;
		}

		private void OnPlayBGM(int id)
		{
			// The id is passed as a name, in the same form as the "514" registration in
			// OnLoadAsset.
			MonoSingleton<SoundManager>.instance.PlayBGM(id.ToString(), false, 0f);
		}

		private void OnPlaySE(int id)
		{
			// Ids that were never loaded into seClips are ignored without any sound.
			if (this.seClips.ContainsKey(id))
			{
				MonoSingleton<SoundManager>.instance.PlaySE(this.seClips[id]);
			}
		}

		/// <summary>
		/// Reached both at the natural end of the effect and through the skip. It destroys the
		/// effect and clears the field so OnTapMask can build one again. It restores the scene's
		/// BGM unless it is Stop or None, stops the effects sounds and then opens the result view.
		/// </summary>
		public void OnFinishedGachaEffect()
		{
			this.tapMask.SetActive(false);
			this.topUI.SetActive(true);
			this.spine.gameObject.SetActive(true);
			this.effectSkip.gameObject.SetActive(false);

			this.gachaEffect.gameObject.SetActive(false);
			GameObject.DestroyImmediate(gachaEffect.gameObject);
			this.gachaEffect = null;

			SceneRoot sceneRoot = this.GetComponentInParent<SceneRoot>();
			if (sceneRoot != null)
			{
				if (sceneRoot.bgmId != BgmId.Stop && sceneRoot.bgmId != BgmId.None)
				{
					MonoSingleton<SoundManager>.instance.PlayBGM(sceneRoot.bgmId, true, 1f);
				}
			}
			MonoSingleton<SoundManager>.instance.StopSE();

			this.OnGachaResult();
		}

		public void OnGachaResult()
		{
			this.actionView.Hide();
			resultView.onFinished = this.OnFinishedGachaResult;
			resultView.Show();
		}

		public void OnFinishedGachaResult()
		{
			// While an after-action is pending, only it is shown and everything below waits for a
			// later call.
			if (this.gachaAfterAction.willAct)
			{
				this.gachaAfterAction.Show();
				return;
			}

			this.gachaAfterAction.Hide();

			this.resultView.Hide();

			GachaListItem next = null;
			// Picks the item whose Data.id equals the centred item's Index plus 1; if several
			// match, the last one wins.
			foreach (var item in this.gachaItems)
			{
				if (item.Data.id == this.centerItem.Index + 1)
				{
					next = item;
				}
			}

			if (next != null)
			{
				this.SetCurrentGachaInfo(next, true);
			}

			// The main view stays hidden until OnLoadAsset shows it again after the rebuild.
			this.main.gameObject.SetActive(false);
			this.loader.Unload();
			this.loaders.ClearCache();

			ShowTopView();

			// Rebuilds the carousel with the list and the default gacha set in OnReceiveGachaDone.
			this.Init(this.nextGachaList);
		}

		public void ShowTopView()
		{
			this.topView.gameObject.SetActive(true);
			MonoSingleton<SceneManager>.instance.ShowFooter(true);
		}

		public void HideTopView()
		{
			this.topView.gameObject.SetActive(false);
			MonoSingleton<SceneManager>.instance.HideFooter(false);
		}

		public void OnGachaRate()
		{
			this.rateView.Show();
		}

		public void OnClickErrorClose()
		{
			this.errorPopup.gameObject.SetActive(false);

			// リロード対応
			if (isReload == true)
			{
				this.OnRelodeGacha();
				isReload = false;
			}
		}

		public void OnBackKey()
		{
			// The back key always leaves for MyPage, whatever popup or effect is open.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
		}
	}
}
