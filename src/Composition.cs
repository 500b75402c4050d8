/*
 * Runs a multi-step composition screen for characters and accessories, where each step is one
 * CompositionContents panel from the contents list. A step begins with a server request. Its
 * response handler stores the parsed data in one of the public data fields, sets nextContent,
 * refills the shared loader with that panel's assets and starts loading. When OnLoadAsset runs
 * after the load, it hides currentContent, promotes nextContent, sets the buttons and shows the
 * panel with OnFinshContent as its finish callback, which starts the next step for that panel.
 * cmpMode, awakeMode and matType are shared by every step and choose the URLs, request keys and
 * follow-up panels. In the tutorial, TutorialGuide is driven through numbered steps on the same
 * panels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using MasterData;
using BonusData;
using CompositionData;

/// <summary>
/// Unity component for the composition scene; Awake prepares the panels and OnStartScene is the
/// entry point that receives the boot parameter.
/// </summary>
public class Composition : MonoBehaviour
{
	/// <summary>
	/// Selects whether the base is a character or an accessory, which decides between "cid" and
	/// "eid" request keys and between the character and accessory confirm, action and result
	/// panels.
	/// </summary>
	public enum MODE
	{
		CHARACTER,
		ACCESSORY
	}
	
	/// <summary>
	/// ON selects the awake variant: "awake" URLs, the AWAKECONFIRM and awake action panels, the
	/// AWAKENING help id and the tips button, and base selection goes back through Restart instead
	/// of moving straight to material selection.
	/// </summary>
	public enum AWAKE
	{
		OFF,
		ON
	}
	
	/// <summary>
	/// Decides how the selected materials are encoded in requests: ITEM sends "items" as id/num
	/// pairs, BOOK sends "skillids", and DEFAULT and CHARACTER both fall through to the last
	/// branch, which sends "materials".
	/// </summary>
	public enum MATTYPE
	{
		DEFAULT,
		ITEM,
		BOOK,
		CHARACTER
	}
	
	public enum TYPE
	{
		ABILITY,
		SKILL
	}
	
	/// <summary>
	/// Stores the pay type chosen on the confirm panel; OnComposeConfirmFinished maps GRAN to GRAN
	/// and every other PAYTYPE to COIN.
	/// </summary>
	public enum COMPTYPE
	{
		GRAN,
		COIN
	}
	
	/// <summary>
	/// Boot parameter accepted by OnStartScene, which also accepts a bare string that carries only
	/// the id.
	/// </summary>
	public class Param
	{
		public string         id     = string.Empty;
		public MODE           mode   = MODE.CHARACTER;
		public AWAKE		  awake  = AWAKE.OFF;

		public Param( string id , MODE mode = MODE.CHARACTER , AWAKE awake = AWAKE.OFF) {
			this.id    = id;
			this.mode  = mode;
			this.awake = awake;
		}
	}
	
	// -------------------------------------------------


	[SerializeField] List<CompositionContents> contents = new List<CompositionContents>();

	/// <summary>
	/// One loader serves every step; Clear is called before each step adds its asset list, and
	/// OnLoadAsset reads the background assets back out of it.
	/// </summary>
	[SerializeField] AssetBundleLoader loader = null;
	
	[SerializeField] GameObject main      = null;
	/// <summary>
	/// Active for the BASE, MATERIAL and confirm panels and inactive for every other panel;
	/// OnLoadAsset sets it on each transition.
	/// </summary>
	[SerializeField] GameObject comButons = null;

	[SerializeField] HelpButton					helpButton    = null;
	[SerializeField] CompositionExeError  		exeError      = null;

	[SerializeField] GameObject maskPanel = null;
	/// <summary>
	/// Shown only when awakeMode is ON, and set once per start in OnStartScene.
	/// </summary>
	[SerializeField] Commons.LongTap tipsButton = null;

	[HideInInspector] public bool resetFilter = true;

	// 背景用
	[SerializeField] public UITexture bgTexture = null;
	[SerializeField] SpineUtility bgSpine = null;
	/// <summary>
	/// Spine bundle that both entry loads add next to the background texture, so OnLoadAsset can
	/// create the animated background the first time it runs.
	/// </summary>
	const string bgSpineAssetName = "common_bg/spine/party";

	// 進化キャンセル
	[SerializeField] CompositionSkillEvolutionCancelPopup	evolutionCancelPopup = null;

	// 進化可能チェック
	[SerializeField] CompositionSkillEvolutionCheckPopup evoCheckPopup = null;

	// チュートリアル
	[SerializeField] TutorialGuide      tutorialGuide = null;

	// プロトコルで受け取ったデータ

	[HideInInspector] public CompositionData.Composition             compData      = null;
	/// <summary>
	/// Each of these data fields, including compData just above, is replaced by the response of one
	/// request: compData by the top or select request, confirmData and accsConfirmData by the two
	/// confirm requests, exeData by the execute or result request, and accExeData by the accessory
	/// execute request.
	/// </summary>
	[HideInInspector] public CompositionData.CompositionConfirm      confirmData   = null;
	[HideInInspector] public CompositionData.CompositionAccsConfirm  accsConfirmData  = null;
	[HideInInspector] public CompositionData.CompositionExecute      exeData       = null;
	[HideInInspector] public CompositionData.CompositionAccsExecute  accExeData    = null;

	/// <summary>
	/// Built in Awake around the same loader and passed to every CompositionData.Composition
	/// constructor; it also supplies the icon asset returned by GetCharacterIconAsset.
	/// </summary>
	internal BonusData.Loaders                                 loaders       = null;
	
	// 合成システムの表示・動作モード
	[HideInInspector] public MODE                               cmpMode      = MODE.CHARACTER;
	[HideInInspector] public AWAKE                              awakeMode    = AWAKE.OFF;
	[HideInInspector] public MATTYPE                            matType      = MATTYPE.DEFAULT;
	[HideInInspector] public bool                               recommendShow;

	/// <summary>
	/// Holds the pay type set in OnComposeConfirmFinished.
	/// </summary>
	[HideInInspector] public COMPTYPE                           cmpType = COMPTYPE.GRAN;

	// 自動周回
	[HideInInspector] public bool skillSetContinue = false;

	/// <summary>
	/// currentContent is the panel on screen, and nextContent is the panel chosen before a load;
	/// OnLoadAsset moves next into current and clears next, so nextContent must be set before every
	/// load.
	/// </summary>
	CompositionContents currentContent = null;
	CompositionContents nextContent    = null;

	public CharacterIconAsset GetCharacterIconAsset() { return loaders.iconAsset; }

	/// <summary>
	/// Linear search over the panels that uses the conversion each CompositionContents defines to
	/// CONTENT, and returns the first match or null; every CONTENT that a step selects needs a
	/// panel in the list.
	/// </summary>
	CompositionContents GetContent( CompositionContents.CONTENT cont ) 
	{
		foreach( CompositionContents content in this.contents ) {
			if ( (CompositionContents.CONTENT)content == cont ) {
				return( content );
			}
		}
		return( null );
	}
	
	/// <summary>
	/// Hides the main root and every panel and gives each panel a reference to this controller;
	/// both transition fields start null, so the first OnLoadAsset has nothing to hide.
	/// </summary>
	void Awake()
	{
		this.main.gameObject.SetActive( false );
		this.maskPanel.gameObject.SetActive( true );

		foreach( CompositionContents content in this.contents ) {
			content.gameObject.SetActive( false );
			content.Init( this );
		}

		this.currentContent = null;
		this.nextContent    = null;

		loaders = new BonusData.Loaders( loader );
	}
	
	/// <summary>
	/// bootParam may be a Param, a string id or null; for example, Param("42", MODE.ACCESSORY) sets
	/// cmpMode to ACCESSORY and leads to Restart sending eid "42". A bare string leaves cmpMode and
	/// awakeMode at their current values.
	/// </summary>
	public void OnStartScene( object bootParam )
	{
		string id = string.Empty;
		if( bootParam != null ) {
			Param param = bootParam as Param ;
			if( param != null )
			{
				this.cmpMode   = param.mode ; // 次の画面から開いたときの初期画面。
				this.awakeMode = param.awake ;
				id = param.id ;
			}
			else
			{
				// An object that is neither a Param nor a string gives null here, which leads to
				// the top screen.
				id = bootParam as string ;
			}
		}

		// Reset on every start so that state from an earlier session of this component does not
		// carry over.
		this.recommendShow = false;
		skillSetContinue = false;
		tipsButton.gameObject.SetActive (awakeMode == AWAKE.ON);

		CompositionStart( id );
	}

	// カードを閉じて登場して来た場合も含め、最初はまずベースカード選択を表示する
	void CompositionStart( string id )
	{

		// Only awake mode uses the AWAKENING help page; every other mode uses COMP.
		if( this.awakeMode != Composition.AWAKE.ON ) {
			helpButton.SetId( HelpButton.HelpId.COMP );
		} else {
			helpButton.SetId( HelpButton.HelpId.AWAKENING );
		}

		// A non-empty id skips base selection and asks the server for that base directly, so the
		// top request below is not sent.
		if( !string.IsNullOrEmpty( id ) ) {
			Restart( id );
			return;
		}

		// この先起動する合成の前の準備。

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();

        // The tutorial URL takes precedence over the awake choice.
        if (MonoSingleton<ProtocolManager>.instance.isTutorial)
        {
            service.url = "tutorial/composition/";
        }
        else
        {
            service.url = (this.awakeMode != AWAKE.ON) ? "composition/" : "composition/awake/";
		}

		service.onRecieveResponse  += this.OnReceiveComposeTop;
		service.isLoading = false;

		ProtocolManager.Request( service );

		// The connect loading screen stays up until OnLoadAsset or an error branch calls
		// HideLoading.
		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
    }
	
	// 合成画面に遷移してくるときにサーバから呼び出される。
	public void OnReceiveComposeTop( ProtocolService.ProtocolServiceBase service )
	{
		// コンテンツ内 → コンテンツ外 の順にすると
		// コンテンツ外の読込予定で待たされる無駄な時間が減る。
		
		this.nextContent = GetContent( CompositionContents.CONTENT.BASE );
		
		this.loader.Clear();
		{
			// compData is rebuilt on every top screen, so any base chosen earlier in compData is
			// discarded.
			this.compData = new CompositionData.Composition( service.responseObject.param, loaders );
			
			this.nextContent.AddAsset( loader );
            // In the tutorial, the optional "tutorial" entry of the response carries the character
            // scenario; when that entry is missing, only the guide assets are added.
            if (MonoSingleton<ProtocolManager>.instance.isTutorial)
            {
                IDictionary<string, object> param = service.responseObject.param;
                object obj;
                if (param.TryGetValue("tutorial", out obj))
                {
                    tutorialGuide.LoadCharScenario(obj as IDictionary<string, object>);
                }
                tutorialGuide.AddAssets(loader);
            }
            else
            {
                tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);
            }

            // Only the two entry loads add the background assets; later step loads do not, which
            // works because OnLoadAsset builds the background only while the texture is null and
            // the spine is not yet created.
            loader.Add("common_bg/common_bg_1");
			loader.Add(bgSpineAssetName);
			loader.Load(true);
		}
	}

	/// <summary>
	/// Reopens material selection for a known base, skipping the BASE panel; it is called from a
	/// boot id, an awake base pick and a result panel that returns an id. For example, character
	/// mode with id "42" sends cid "42" and eid "0".
	/// </summary>
	void Restart( string id ) 
	{
		// 戻ってきたとき用。
		// 選択していたベースのデータを送ってもらう。

		if( string.IsNullOrEmpty( id ) ) {
			// An empty id returns without a request or loading screen, so the current screen stays
			// as it is.
			return;
		}
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		
		service.url = (this.awakeMode != AWAKE.ON) ? "composition/select/" : "composition/awake/select/";
		 
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
		{
			this.nextContent = GetContent( CompositionContents.CONTENT.MATERIAL );
			this.loader.Clear();
		
			// compData must be assigned before SetSkillEvoFlag, because that method marks the
			// materials of the current compData.
			this.compData = new CompositionData.Composition( response.responseObject.param, loaders );
			SetSkillEvoFlag( response.responseObject.param );

			this.nextContent.AddAsset( loader );
			
			loader.Add("common_bg/common_bg_1");
			loader.Add(bgSpineAssetName);
			loader.Load(true);
		};
		
		// ここでのidは、一つ前の画面で使用した、選択していたベースカードのID。
		if( this.cmpMode == MODE.ACCESSORY ) {
			service.request.param.Add( "cid", "0");
			service.request.param.Add( "eid", id.ToString() );
		} else {
			service.request.param.Add( "cid", id.ToString());
			service.request.param.Add( "eid", "0" );
		}

		service.isLoading = false;
		ProtocolManager.Request( service );
		
		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
	}
			
	// ベースキャラまたはベースアクセサリ選択終了後に呼ばれる

	void OnBaseSelect( IconInterface item ) 
	{
		// The selected item is probed for all three icon components; in accessory mode only
		// AccessoryIcon counts, and in character mode CharacterIcon is preferred over the frame.
		// If no usable component is found, nothing happens.
		var aicon = item.GetComponent<AccessoryIcon>();
		var cicon = item.GetComponent<CharacterIcon>() ; 

		var citeme = item.GetComponent<CompositionCharItemFrame>() ; 

		if( this.cmpMode == MODE.ACCESSORY ) {
			if( aicon != null ) {
				// Awake mode asks the server again through Restart; otherwise the base is stored
				// and MATERIAL is loaded without a request, and without background assets because
				// those already exist.
				if (awakeMode == AWAKE.ON) {
					Restart(aicon.data.eid);
				} else {
					this.compData.baseAccsData = aicon.data;
					this.nextContent = GetContent(CompositionContents.CONTENT.MATERIAL);
					loader.Clear();
					this.nextContent.AddAsset(loader);

					loader.Load(true);
				}
			}
		}
		else // if( this.cmpMode == MODE.CHARACTER )
		{
			CharacterIcon.Data cdata = null ;
			if( cicon != null ) cdata = cicon.data ;
			else
			if( citeme != null ) cdata = citeme.data ;

			if( cdata != null ) {
				if (awakeMode == AWAKE.ON) {
					Restart(cdata.cid);
				}
				else {
					// A character base needs one more request for its evolvable skills, and
					// OnReceiveEvoNeedSkill continues the flow with the result.
					this.compData.baseCharaData = cdata;
					// チュートリアル対応
					ProtocolService.DefaultService service = new ProtocolService.DefaultService();

                    if (MonoSingleton<ProtocolManager>.instance.isTutorial)
                    {
                        service.url = "tutorial/composition/getskillevoneed/";
                    }
                    else
                    {
                        service.url = "composition/getskillevoneed/";
                    }

					service.onRecieveResponse += this.OnReceiveEvoNeedSkill;
					service.request.param.Add("cid", cdata.cid);
					service.isLoading = false;

					ProtocolManager.Request(service);

					SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
				}
			}
		} 
	}
	
	/// <summary>
	/// Keeps the current compData and only refreshes its evolution flags before loading MATERIAL.
	/// </summary>
	public void OnReceiveEvoNeedSkill( ProtocolService.ProtocolServiceBase service )
    {
        this.nextContent = GetContent( CompositionContents.CONTENT.MATERIAL );

		SetSkillEvoFlag( service.responseObject.param );

		PrepareToShowNextContent();
	}

	/// <summary>
	/// Shared last step of most transitions: nextContent must already be set, and the panel only
	/// appears once OnLoadAsset runs after this load.
	/// </summary>
	void PrepareToShowNextContent(){
		this.loader.Clear();
		this.nextContent.AddAsset( loader );
		loader.Load(true);
	}
	
	// 素材選択の確定後に呼び出され、確認画面のデータをサーバから受け取る。
	public void OnComposeConfirm( List<object> materials )
	{
		// 選択されていない場合は何もしない
		if ( materials == null ) {
			return ;
		}

		// Accessory base id is read from compData.baseAccsData. Each element of materials must be
		// a CompositionData.Item when matType is ITEM and an Accessory otherwise, because Cast
		// throws InvalidCastException on any other element. For example, one Item with mid 5 and
		// select 3 is sent as items [{id:5,num:3}].
		if( this.cmpMode == MODE.ACCESSORY ) {
			// サーバにリクエストを送信

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			
			service.request.param.Add( "eid", this.compData.baseAccsData.eid );

			// アイテム合成か素材合成かの判断
			
			if( this.matType == MATTYPE.ITEM ) {

				var items = new List<Dictionary<string,object>>();

				foreach( CompositionData.Item cur in materials.Cast<CompositionData.Item>().ToList() ) {
					items.Add(
						new Dictionary<string,object>() {
							{ "id", cur.mid } ,
							{ "num", cur.select }
						}
					);
				}
				service.request.param.Add( "items", items );
			} else {
				var curdata = new List<string>();
				foreach( CompositionData.Accessory cur in materials.Cast<CompositionData.Accessory>().ToList() ) {
					curdata.Add(cur.eid);
				}
				service.request.param.Add( "materials", curdata );
			}

            if (this.awakeMode != AWAKE.ON)
            {
                service.url = "composition/equip/confirm/";
            }
            else
            {
                service.url = "composition/equip/awake/confirm/";
            }
			// Accessories have no evolution check, so the confirm response goes straight to
			// ACCSCONFIRM or AWAKECONFIRM.
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
			{
				this.nextContent = (this.awakeMode != AWAKE.ON) ? GetContent( CompositionContents.CONTENT.ACCSCONFIRM ) : GetContent( CompositionContents.CONTENT.AWAKECONFIRM ) ;
				this.accsConfirmData = new CompositionData.CompositionAccsConfirm( response.responseObject.param );
				PrepareToShowNextContent();
			};
			service.isLoading = false;
			
			ProtocolManager.Request( service );
			
			SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
		}
		else // if( this.cmpMode == MODE.CHARACTER )
		{
			// まずデータを送る

			ProtocolService.DefaultService service = new ProtocolService.DefaultService();

			// Character materials must be CharacterIcon.Data unless matType is ITEM, and in BOOK
			// mode their cid values are sent under "skillids".
			service.request.param.Add( "cid", this.compData.baseCharaData.cid );

			// アイテム合成か素材合成かの判断
			
			if( this.matType == MATTYPE.ITEM ) {

				var items = new List<Dictionary<string,object>>();

				foreach( CompositionData.Item cur in materials.Cast<CompositionData.Item>().ToList() ) {
					items.Add(
						new Dictionary<string,object>() {
							{ "id", cur.mid } ,
							{ "num", cur.select }
						}
					);
				}
				service.request.param.Add( "items", items );
			} else 
			if( this.matType == MATTYPE.BOOK ) {
				var curdata = new List<string>();
				foreach( CharacterIcon.Data cur in materials.Cast<CharacterIcon.Data>().ToList() ) {
					curdata.Add(cur.cid);
				}
				service.request.param.Add( "skillids", curdata );
			} else {
				var curdata = new List<string>();
				foreach( CharacterIcon.Data cur in materials.Cast<CharacterIcon.Data>().ToList() ) {
					curdata.Add(cur.cid);
				}
				service.request.param.Add( "materials", curdata );
			}

            if (MonoSingleton<ProtocolManager>.instance.isTutorial)
            {
                service.url = "tutorial/composition/confirm/";
            }
            else
            {
                service.url = (this.awakeMode != AWAKE.ON) ? "composition/confirm/" : "composition/awake/confirm/";
            }
			// Outside the tutorial, base skills with any non-zero rate are offered in the
			// evolution popup. For example, a rate_list of [0,5] is offered and [0,0] is not.
			// Loading is hidden while the popup waits for input, and its callback continues
			// through RecalculateCompositionPrice. With no candidates, or with no compInfo, the
			// confirm panel loads directly.
			service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
			{
				this.nextContent = (this.awakeMode != AWAKE.ON) ? GetContent( CompositionContents.CONTENT.CONFIRM ) : GetContent( CompositionContents.CONTENT.AWAKECONFIRM ) ;
				this.confirmData = new CompositionData.CompositionConfirm( response.responseObject.param );

				// チュートリアルの場合は、進化チェックが必要ない！(決まっているので）
                if (MonoSingleton<ProtocolManager>.instance.isTutorial)
                {
                    PrepareToShowNextContent();
                }
                else
                {
                    if (this.confirmData.compInfo != null)
                    {
                        List<CompositionData.BaseSkillInfo> checkList = new List<CompositionData.BaseSkillInfo>();
                        foreach (CompositionData.BaseSkillInfo sk in this.confirmData.compInfo.base_skills)
                        {
                            bool dataExists = false;
                            foreach (int lv in sk.rate_list)
                            {
                                if (lv != 0)
                                {
                                    dataExists = true;
                                    break;
                                }
                            }
                            // Every base skill starts at 1 before the popup, including skills left
                            // out of checkList, and all of them are later sent in skchks.
                            sk.evo_check = 1;

                            // rate_list が全部０のスキルは除外する
                            if (dataExists)
                            {
                                checkList.Add(sk);
                            }
                        }

                        if (checkList.Count > 0)
                        {
                            SceneManager.instance.HideLoading(0f, false);
                            evoCheckPopup.Show(checkList, () =>
                            {
                                RecalculateCompositionPrice();
                            });
                        }
                        else
                        {
                            PrepareToShowNextContent();
                        }
                    }
                    else
                    {
                        PrepareToShowNextContent();
                    }
                }
			};
			service.isLoading = false;
			
			ProtocolManager.Request( service );
			
			SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
		} 
	}

	// 進化チェックの結果を反映して合成内容を再計算する
	private void RecalculateCompositionPrice()
	{
		// Only reached from the evolution popup, which the tutorial path never opens, so this URL
		// has no tutorial variant.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();

		service.url = "composition/recalculation/";

		service.request.param.Add("cid", this.confirmData.baseChara.cid);
		// 決められたスキルのみ取り出す（ラムダ式）
		service.request.param.Add("evoskids", this.confirmData.compInfo.base_skills.Where(sk => sk.evo_check != 0 && sk.skillid != 0).Select( sk => sk.skillid).Distinct().ToList());
		service.request.param.Add("skchks", this.confirmData.compInfo.base_skills.Select ( a => a.evo_check).ToList());

        // BOOK sends the skillid of each confirmed book, and every other type sends the cid of
        // each confirmed material.
        if (this.matType == MATTYPE.BOOK) {
			service.request.param.Add("skillids", this.confirmData.books.Select( a => a.skillid ).ToList());
		} else {
			service.request.param.Add("materials", this.confirmData.materials.Select( a => a.cid ).ToList());
		}

		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
		{
			// Only compInfo is replaced, and only when "info" is present; nextContent still holds
			// the confirm panel chosen by the confirm response.
			object obj;
			IDictionary<string, object> infos = response.responseObject.param;
			// パラメータ更新
			if (infos.TryGetValue("info", out obj)) {
				this.confirmData.compInfo = new CompositionData.CompInfo(obj as IDictionary<string, object>);
			}
            PrepareToShowNextContent();
		};
		service.isLoading = false;

		ProtocolManager.Request( service );

		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
	}
	
	// 確認画面で支払い方法が決まった後に呼び出される。
	public void OnComposeConfirmFinished( PAYTYPE type )
	{
		// JEWEL and COIN both end up as COMPTYPE.COIN; the SKILLCONFIRM panel then loads without a
		// request.
		if (type == PAYTYPE.GRAN) {
			cmpType = COMPTYPE.GRAN;
		} else {
			cmpType = COMPTYPE.COIN;
		}

        this.nextContent = GetContent(CompositionContents.CONTENT.SKILLCONFIRM);
		PrepareToShowNextContent();
	}
	
	// 合成実行リクエストを送る。
	// 返ってきたらコンテンツ ( キャラクター演出 ) に遷移。

	public void OnComposeExecute( CompositionData.PAYTYPE comp_type = PAYTYPE.GRAN )
	{
		// まずデータを送る
		
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		
		// Execution uses the server-confirmed confirmData instead of the selection, so items are
		// sent with their confirmed num, not with select.
		service.request.param.Add( "cid", this.confirmData.baseChara.cid );
		
		// アイテム合成か素材合成かの判断
		if( this.matType == MATTYPE.ITEM ) 
		{
			var items = new List<Dictionary<string,object>>();
			
			foreach( CompositionData.Item cur in this.confirmData.items ) {
				items.Add(
					new Dictionary<string,object>() {
						{ "id", cur.mid } ,
						{ "num", cur.num }
					}
				);
			}
			service.request.param.Add( "items", items );
		}
		else
		if( this.matType == MATTYPE.BOOK ) 
		{
            List<int> skillids = this.confirmData.books.Select(a => a.skillid).ToList();
			service.request.param.Add( "skillids", skillids );
		} 
		else // if( this.matType == MATTYPE.DEFAULT )
		{
			service.request.param.Add( "materials", this.confirmData.materials.Select( a => a.cid ).ToList() );
		} 
		
		// The awake execute request sends only the awake price, without skchks, exp, next or type.
		if( this.awakeMode == AWAKE.ON ) {
			service.url = "composition/awake/execute/";
			service.request.param.Add( "price"  , this.confirmData.awakeInfo.price.ToString() );
		} else {

            if (MonoSingleton<ProtocolManager>.instance.isTutorial)
            {
                service.url = "tutorial/composition/execute/";
            }
            else
            {
                service.url = "composition/execute/";
            }


			service.request.param.Add("skchks", this.confirmData.compInfo.base_skills.Select( a => a.evo_check ).ToList());

			// Index by pay type: GRAN uses entry 0 of prices, exp and lv; COIN uses prices[1];
			// JEWEL uses prices[2]; and both COIN and JEWEL use entry 1 of exp and lv. For
			// example, JEWEL with prices [100,5,3] sends price "3".
			if (comp_type == PAYTYPE.JEWEL)
			{
				service.request.param.Add("price", this.confirmData.compInfo.prices[2].ToString());
				service.request.param.Add("exp"  , this.confirmData.compInfo.exp[1].ToString());
				service.request.param.Add("next" , this.confirmData.compInfo.lv[1].ToString());
			} else if (comp_type == PAYTYPE.COIN) {
				service.request.param.Add("price", this.confirmData.compInfo.prices[1].ToString());
				service.request.param.Add("exp"  , this.confirmData.compInfo.exp[1].ToString());
				service.request.param.Add("next" , this.confirmData.compInfo.lv[1].ToString());
			} else {
				service.request.param.Add("price", this.confirmData.compInfo.prices[0].ToString());
				service.request.param.Add("exp"  , this.confirmData.compInfo.exp[0].ToString());
				service.request.param.Add("next" , this.confirmData.compInfo.lv[0].ToString());
			}
			 // type is the numeric value of the PAYTYPE that was passed in.
			 service.request.param.Add("type" , ((int)comp_type).ToString());
			
		}
		
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
		{
            object obj;
			string message = string.Empty;

			IDictionary<string, object> param = response.responseObject.param;
			
			IDictionary<string, object> execParam = null;

			EXESTATUS exec_status = EXESTATUS.STS_OK;

			// A response without "status" only hides loading, and the panel on screen stays.
			if ( param.TryGetValue( "status", out obj ) ) {
				exec_status = (EXESTATUS)int.Parse( obj.ToString() );
				if ( exec_status == EXESTATUS.STS_OK ) {

					// Success without "param" also just hides loading and leaves the screen
					// unchanged.
					if ( param.TryGetValue( "param", out obj) ) {
						execParam = obj as IDictionary<string, object> ;
					} else {
						SceneManager.instance.HideLoading( 0f , false );
						return ;
					}

					// The action panel is chosen only after "param" is confirmed present, so a
					// failed parse does not leave a new nextContent behind.
					this.nextContent = (this.awakeMode != AWAKE.ON) ? GetContent( CompositionContents.CONTENT.CHARACTION ) : GetContent( CompositionContents.CONTENT.AWAKECHARACTION ) ;
					this.exeData = new CompositionData.CompositionExecute( execParam );

					if ( param.TryGetValue( "sblank", out obj ) ) {
						this.exeData.num_sk_blankbook = int.Parse( obj.ToString() );
					}

					if ( param.TryGetValue( "ablank", out obj ) ) {
						this.exeData.num_ab_blankbook = int.Parse( obj.ToString() );
					}

					// 合成ルーキーボーナス
					if ( param.TryGetValue( "rookie_info", out obj ) ) {
						IDictionary<string, object> rookie_param = obj as IDictionary<string, object>;
						if ( rookie_param.TryGetValue( "is_rookie", out obj ) ) {
							// Only the value 1 enables the rookie bonus; any other number disables
							// it.
							int rookieEnable = int.Parse( obj.ToString() );
							this.exeData.isRookieBonusAvailable = (rookieEnable == 1) ? true : false;
						}
						if ( rookie_param.TryGetValue( "rookie_bonus_message", out obj) ) {
							this.exeData.rookieBonusMessage = obj.ToString();
						}
					}
					
					PrepareToShowNextContent();
				} else {
					// On failure no panel change happens; each known status shows its own message,
					// and any other status only hides loading.
					switch( exec_status ) {
						case EXESTATUS.STS_NOGRAN:
							exeError.Show( PAYTYPE.GRAN );
							break;
						case EXESTATUS.STS_NOCOIN:
							 // A coin shortage opens the shop popup instead of exeError. After
							 // stones are reloaded, its callback refreshes the skill confirm
							 // panel's label with grouped digits, for example 12345 as "12,345".
							 MonoSingleton< ApplicationManager >.instance.gotoShopPopup.Show( string.Empty );
							 MonoSingleton< ApplicationManager >.instance.gotoShopPopup.onReloadStone = () => {
								if (this.currentContent is CompositionSkillConfirm) {
									((CompositionSkillConfirm)this.currentContent).stoneLabel.text = MonoSingleton< DataManager >.instance.playerData.coin.ToString("#,0");
								}
							 };
							 break;
						case EXESTATUS.STS_NOITEM:
							exeError.Show( PAYTYPE.JEWEL );
							break;
						case EXESTATUS.STS_NO_LIMIT_BREAK:
							// The limit-break error text comes from the nested "param", and it is
							// shown only when non-empty.
							if ( param.TryGetValue( "param", out obj) ) {
								execParam = obj as IDictionary<string, object> ;
							}
							if ( execParam.TryGetValue( "message", out obj ) ) {
								message = obj.ToString();
							}
							if ( message != string.Empty ) {
								exeError.ShowMessage( message );
							}
							break;
					}
					SceneManager.instance.HideLoading( 0f , false );
				}
			} else {
				SceneManager.instance.HideLoading( 0f , false );
			}
		};
		service.isLoading = false;
		
		ProtocolManager.Request( service );
		
		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
	}
	
	public void OnComposeAccsExecute() 
	{
		// まずデータを送る

		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		
		// Mirrors OnComposeExecute for accessories, sending eid and the accessory eids as
		// materials unless matType is ITEM.
		service.request.param.Add( "eid", this.accsConfirmData.baseAccs.eid );
		
		// アイテム合成か素材合成かの判断
		
		if( this.matType == MATTYPE.ITEM ) {
			var items = new List<Dictionary<string,object>>();
			
			foreach( CompositionData.Item cur in accsConfirmData.items ) {
				items.Add(
					new Dictionary<string,object>() {
						{ "id", cur.mid } ,
						{ "num", cur.num }
					}
				);
			}
			service.request.param.Add( "items", items );
		} else {
			service.request.param.Add( "materials", this.accsConfirmData.accessories.Select( a => a.eid ).ToList() );
		} 
		
		// The awake request sends only the awake price; the normal request sends single price, exp
		// and level values from the accessory confirm data.
		if( this.awakeMode == AWAKE.ON ) {


			service.request.param.Add( "price" , this.accsConfirmData.awakeInfo.price.ToString() );

            service.url = "composition/equip/awake/execute/";
		} else {
			service.request.param.Add( "price" , this.accsConfirmData.price.ToString() );
			service.request.param.Add( "exp" , this.accsConfirmData.exp.ToString() );
			service.request.param.Add( "next" , this.accsConfirmData.level.ToString() );

			service.url = "composition/equip/execute/";
		}
		
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
		{
			IDictionary<string, object> param = response.responseObject.param;

			IDictionary<string, object> execParam = null;

			EXESTATUS exec_status = EXESTATUS.STS_OK;

			object obj;

			if ( param.TryGetValue( "status", out obj ) ) {
				exec_status = (EXESTATUS)int.Parse( obj.ToString() );
				if ( exec_status == EXESTATUS.STS_OK ) {

					if ( param.TryGetValue( "param", out obj) ) {
						execParam = obj as IDictionary<string, object> ;
					} else {
						SceneManager.instance.HideLoading( 0f , false );
						return ;
					}
										
					this.nextContent = (this.awakeMode != AWAKE.ON) ? GetContent( CompositionContents.CONTENT.ACCSACTION ) : GetContent( CompositionContents.CONTENT.AWAKEACCSACTION ) ;
					this.accExeData = new CompositionData.CompositionAccsExecute( execParam );
					
					PrepareToShowNextContent();
				} else {
					switch( exec_status ) {
						case EXESTATUS.STS_NOGRAN:
							exeError.Show( PAYTYPE.GRAN );
							break;
						// Unlike character execution, a coin shortage here shows exeError instead
						// of the shop popup.
						case EXESTATUS.STS_NOCOIN:
							exeError.Show( PAYTYPE.COIN );
							break;
						case EXESTATUS.STS_NOITEM:
							exeError.Show( PAYTYPE.JEWEL );
							break;
					}
					SceneManager.instance.HideLoading( 0f , false );
				}
			} else {
				SceneManager.instance.HideLoading( 0f , false );
			}
		};
		service.isLoading = false;
		
		ProtocolManager.Request( service );
		
		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
	}
	
	// キャラクター合成の結果をサーバから取得する
	public void RequestResult()
	{
		// Sends no parameters and loads the character result panel from the response; OnLoadAsset
		// uses it to continue a skill set.
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		
		service.url = "composition/result/";
		
		service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response ) =>
		{
			this.nextContent = GetContent( CompositionContents.CONTENT.CHARRESULT );
			this.exeData = new CompositionData.CompositionExecute( response.responseObject.param );
			
			PrepareToShowNextContent();
		};
		service.isLoading = false;
		
		ProtocolManager.Request( service );
		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );
	}

	// 演出終了時、
	public void OnFinshedAction() 
	{
		// No request is sent here, but the loading screen is still shown, because the result panel
		// loads with the exeData or accExeData already stored by execution.
		SceneManager.instance.ShowLoading( true , Loading.TYPE.CONNECT , 0f );

		if( this.cmpMode == MODE.ACCESSORY ) {
			nextContent = GetContent( CompositionContents.CONTENT.ACCSRESULT ) ;
		} else {
			nextContent = GetContent( CompositionContents.CONTENT.CHARRESULT ) ;
		}

		PrepareToShowNextContent();
	}

	// 一つのコンテンツの表示が終わったときのイベント。
	public void OnFinshContent( object obj ) 
	{
		// obj depends on the finished panel: an IconInterface for BASE, a List<object> for
		// MATERIAL, a boxed PAYTYPE for CONFIRM and SKILLCONFIRM (a null there throws when
		// unboxed), and a string id for the result panels.
		switch( (CompositionContents.CONTENT)currentContent ) {
			case CompositionContents.CONTENT.BASE:
				OnBaseSelect( obj as IconInterface );
				break;
			case CompositionContents.CONTENT.MATERIAL:
				// 確認画面にデータを送る
				OnComposeConfirm( obj as List<object> );
				break;
			case CompositionContents.CONTENT.CONFIRM:
				OnComposeConfirmFinished( (PAYTYPE)obj );
				break;
			case CompositionContents.CONTENT.SKILLCONFIRM:
				OnComposeExecute( (PAYTYPE)obj );
				break;
			
			case CompositionContents.CONTENT.ACCSCONFIRM:
				OnComposeAccsExecute();
				break;
			// The awake confirm skips SKILLCONFIRM and always executes with GRAN for characters.
			case CompositionContents.CONTENT.AWAKECONFIRM:
				if( this.cmpMode == MODE.ACCESSORY ) {
					OnComposeAccsExecute();
				} else {
					OnComposeExecute( PAYTYPE.GRAN );
				}
				break;
			case CompositionContents.CONTENT.CHARACTION:
			case CompositionContents.CONTENT.ACCSACTION:
			case CompositionContents.CONTENT.AWAKECHARACTION:
			case CompositionContents.CONTENT.AWAKEACCSACTION:
				OnFinshedAction();
				break;
			case CompositionContents.CONTENT.CHARRESULT:
			case CompositionContents.CONTENT.ACCSRESULT:
				
				// A result panel returning "" or "0" goes back to the top screen; any other id
				// such as "42" reopens material selection for that base.
				String id = obj as string ;
				if( string.IsNullOrEmpty( id ) || id == "0" ) {
					CompositionStart( null );
				} else {
					Restart( id );
				}
				break;
		}
	}
					
	// 所望のアセットがすべて読み終わった時に呼び出される
	public void OnLoadAsset() 
	{
		// A pending skill-set flag is consumed here: the modes switch to normal character
		// composition and the result request is sent instead of showing a panel. Loading stays
		// visible, and the following OnLoadAsset shows CHARRESULT.
		if ( this.compData.skillsetflg ) {
			skillSetContinue = true;
			this.compData.skillsetflg = false;
			this.cmpMode = MODE.CHARACTER;
			this.awakeMode = AWAKE.OFF;
			this.RequestResult (); 
			return;
		}

		SceneManager.instance.HideLoading( 0f , false );

		this.main.gameObject.SetActive( true );

		// 背景表示
		if( bgTexture.mainTexture == null )
		{
			bgTexture.mainTexture = loader.LoadObject( "common_bg/common_bg_1" , "bg.png" ) as Texture2D;
		}

		if( bgSpine.created == false )
		{
			bgSpine.Create(SpineUtility.Load( new SpineUtility.SpineAssetDirect( bgSpineAssetName , "motion" ) , loader ), "UIback", null, -1 );
		}

		// The old panel is hidden before the swap, so only one panel is visible at a time.
		if ( this.currentContent != null ) {
			currentContent.Hide();
		}

		this.currentContent = this.nextContent ;
		this.nextContent    = null ;

		switch( (CompositionContents.CONTENT)this.currentContent ) {
			case CompositionContents.CONTENT.BASE:
			case CompositionContents.CONTENT.MATERIAL:
			{
				// ボタンを出す
				this.comButons.SetActive( true );
				this.helpButton.gameObject.SetActive( true );
			} 
			break;
			case CompositionContents.CONTENT.CONFIRM:
			case CompositionContents.CONTENT.SKILLCONFIRM:
			case CompositionContents.CONTENT.ACCSCONFIRM:
			case CompositionContents.CONTENT.AWAKECONFIRM:
			{
				// ヘルプボタンを隠す
				this.comButons.SetActive( true );
				this.helpButton.gameObject.SetActive( false );
			}
			break;
			default:
			{
				// ボタンを隠す
				this.comButons.SetActive( false );
			}
			break;
		}
		
		// Passing OnFinshContent keeps the step loop going, because each panel reports completion
		// through it.
		this.currentContent.Show( loader, OnFinshContent );

		// The first tutorial load activates the guide and starts TutorialNavi; later loads report
		// FinishedStep on the already active guide.
		if(MonoSingleton<ProtocolManager>.instance.isTutorial)
        {
            if (!tutorialGuide.gameObject.activeSelf)
            {
                tutorialGuide.OnLoadAssets(loader);     // チュートリアルアセットロード
                tutorialGuide.mainNaviHandler = TutorialNavi;
                tutorialGuide.gameObject.SetActive(true);

                TutorialNavi();                         // チュートリアル進行開始
            }
            else
            {
                // 再読み込みの場合
                tutorialGuide.FinishedStep();
            }
        }
        else
        {
            tutorialGuide.OnLoadFirstGuide(loader, false);
			if ( tutorialGuide.isFirstGuide ) {
				tutorialGuide.StartFirstGuide(0, false, null);
			}
        }

	}
	
	public void OnClickReturn() 
	{
		// コンテンツのリターンボタン

		CompositionContents content = null ;
		// Going back redisplays an earlier panel with the data it already holds, with no request
		// or asset load. For example, SKILLCONFIRM returns to CONFIRM. Panels without a mapping
		// leave content null and close the scene.
		switch( (CompositionContents.CONTENT)currentContent ) {
			case CompositionContents.CONTENT.MATERIAL:
				// In awake mode the base panel is not kept, so going back from material selection
				// restarts from the top request.
				if (this.awakeMode == AWAKE.ON) {
					CompositionStart( null );
					return ;
				}
					content = GetContent( CompositionContents.CONTENT.BASE ) ;
				break;
			case CompositionContents.CONTENT.CONFIRM:
				content = GetContent( CompositionContents.CONTENT.MATERIAL ) ;
				// This path bypasses OnLoadAsset, which had hidden help for the confirm panel, so
				// help is turned back on here.
				this.helpButton.gameObject.SetActive( true );
				break;
			case CompositionContents.CONTENT.SKILLCONFIRM:
				content = GetContent( CompositionContents.CONTENT.CONFIRM ) ;
				break;
			case CompositionContents.CONTENT.ACCSCONFIRM:
				content = GetContent( CompositionContents.CONTENT.MATERIAL ) ;
				break;
			case CompositionContents.CONTENT.AWAKECONFIRM:
				content = GetContent( CompositionContents.CONTENT.MATERIAL ) ;
				break;
		}

		if( content != null ) {
			
			if( this.currentContent != null ) {
				this.currentContent.Hide() ;
			}
			
			this.currentContent = content;
			this.nextContent    = null;
			
			this.currentContent.Show( loader , OnFinshContent );
		} else {
			OnClickCancel();
		} 
	}
	
	public void OnClickCancel() 
	{
		// 画面を閉じる

		MonoSingleton< SceneManager >.instance.RemoveScene( SceneId.Composition );
	}

	/// <summary>
	/// The two id lists must arrive as object[], and each entry is parsed through ToString with
	/// int.Parse, so non-numeric entries throw. A missing key leaves its list empty, so that flag
	/// ends false. For example, evo_need_skills [12,30] marks a material whose skills include id 30
	/// with skillEvoFlag true.
	/// </summary>
	public void SetSkillEvoFlag( IDictionary<string, object> data ) 
	{
		List<int> abilitylist = new List<int>();
		List<int> skilllist   = new List<int>();
		
		object obj;

		if( data.TryGetValue( "evo_need_abilities" , out obj ) ) {
			foreach( object no in (obj as object[]) ) {
				abilitylist.Add( int.Parse( no.ToString() ) );
			}
		}
		if( data.TryGetValue( "evo_need_skills" , out obj ) ) {
			foreach( object no in (obj as object[]) ) {
				skilllist.Add( int.Parse( no.ToString() ) );
			}
		}

		// 以下はキャラの進化フラグを毎回設定し直す。
		
		foreach( CompositionData.Char current in compData.materials ) {
			
			// Both flags are cleared first, so that a material matching neither list does not keep
			// a flag from an earlier response.
			current.pskillEvoFlag = false;
			current.skillEvoFlag = false;
			
			if( current.pskills.Count > 0 && abilitylist.Count > 0 ) {
				foreach( MasterData.Skill2 skill in current.pskills ) {
					if( skill != null && abilitylist.IndexOf( skill.id ) >= 0 ) {
						current.pskillEvoFlag = true;
						break;
					}
				}
			}
			
			if( current.skills.Count > 0 && skilllist.Count > 0 ) {
				foreach( MasterData.Skill2 skill in current.skills ) {
					if( skill != null && skilllist.IndexOf( skill.id ) >= 0 ) {
						current.skillEvoFlag = true;
						break;
					}
				}
			}
		}
		
		foreach( CompositionData.SkillBook current in compData.books ) {

			current.pskillEvoFlag = false; 
			current.skillEvoFlag = false; 
			
			// A book without a skill keeps both flags false; ABILITY books check only the ability
			// list, ACTION books check only the skill list, and any other book type stays
			// unflagged.
			if( current.skill == null ) {
				continue;
			}
			
			if( current.type == BOOKTYPE.ABILITY ) {
				if( abilitylist.IndexOf( current.skill.id ) >= 0 ) {
					current.pskillEvoFlag = true;
				}
			} else 
			if( current.type == BOOKTYPE.ACTION ) {
				if( skilllist.IndexOf( current.skill.id ) >= 0 ) {
					current.skillEvoFlag = true;
				}
			}
		}
	}

	// レベルアップの計算そのもの

	public static int GetAfterLevel( long exp , int maxlevel )
	{
		// Looks up the level table entry nearest to exp, returns 0 when there is none and caps the
		// result at maxlevel. For example, an entry of level 45 with maxlevel 40 gives 40.
		CharaLevel level = MonoSingleton< DataManager >.instance.GetNearestCharaLevel( exp );
		if ( level == null ) {
			return 0;
		}

		if ( level.level > maxlevel ) {
			return maxlevel;
		} else {
			return level.level;
		}
	}

	public static long GetAfterNextExp( long exp, int level, int maxlevel )
	{
		// A level at or above maxlevel has no next threshold, so 0 is returned.
		if ( level < maxlevel ) {
			return MonoSingleton< DataManager >.instance.GetNextExp( level, exp );
		} else {
			return 0;
		}
	}

	#region TUTORIAL

	private void TutorialNavi() 
	{
		
		// NextStep gives the step index. Most cases pass TutorialNavi as the continuation, so
		// finishing a dialogue or a highlighted tap runs the next step. Cases 1, 14 and 19 call
		// TutorialNavi directly when their target is missing or not needed, and case 9 always
		// does, which skips that step.
		switch( this.tutorialGuide.NextStep() ) {
			case 0:
				// キャラ(説明)
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario(0) , TutorialNavi );
				break;
			
			case 1:
			{
				// UI選択
				CompositionBaseSelect ins = currentContent as CompositionBaseSelect ;
				// If the first base icon is missing, the step is skipped; otherwise long tap is
				// turned off so that only a normal tap selects it.
				CharacterIcon citem = ins.GetCharIcon(0);
				if (citem == null) {
					TutorialNavi();
					break;
				}
				citem.disableLongTap = true;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( citem.gameObject ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 2:
				// キャラ(素材選択)
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario(1) , TutorialNavi );
				break;
			
			case 3:
			{
				// UI選択
				CompositionMaterialSelect ins = currentContent as CompositionMaterialSelect ;
				// Setting onSelected makes material selection report FinishedStep through
				// OnSelectedMaterial.
				ins.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.bookButton ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 4:
			{
				CompositionMaterialSelect ins = currentContent as CompositionMaterialSelect ;
				ins.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.GetSkillPlusButton( 0 ) ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 5:
			{
				CompositionMaterialSelect ins = currentContent as CompositionMaterialSelect ;
				ins.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.GetSkillPlusButton( 1 ) ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 6:
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario(2) , TutorialNavi );
				break;
			
			case 7:
			{
				CompositionMaterialSelect ins = currentContent as CompositionMaterialSelect ;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.okButtonObj  ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 8:
			{
				CompositionMaterialSelect ins = currentContent as CompositionMaterialSelect ;
				ins.onSelected = OnSelectedMaterial;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.confirmOkButtonObj ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 9:
				// なにも表示しない
				TutorialNavi();
				break;
			
			case 10:
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario(3) , TutorialNavi );
				break;
			
			case 11:
				// キラキラタップ待ち
				this.tutorialGuide.HideNaviChar();
				this.tutorialGuide.TapWait( TutorialNavi );
				break;
			
			case 12:
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario(4) , TutorialNavi );
				break;
			
			case 13:
			{
				CompositionConfirm ins = currentContent as CompositionConfirm ;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.tutorialExeBtn ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 14:
			{
				CompositionSkillConfirm ins = currentContent as CompositionSkillConfirm ;
                if(ins.isBlankDisposalOnTutorial)
                {
                    TutorialNavi();
					break ;
				}

                // onTutorial lets the skill confirm panel call back into TutorialNavi.
                ins.onTutorial = TutorialNavi;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.tutorialGranBtn ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 15:
			{
				CompositionSkillConfirm ins = currentContent as CompositionSkillConfirm ;
                ins.onTutorial = TutorialNavi;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.tutorialExeBtn ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			// Cases 16 and 17 pass no continuation, so nothing in this method calls TutorialNavi
			// again for them.
			case 16:
			{
				// 演出
				this.tutorialGuide.ClearMaskColor();
			}
			break;
			
			case 17:
				break;
			
			case 18:
			{
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario(8) , TutorialNavi );
			}
			break;
			
			case 19:
			{
				CompositionResult ins = currentContent as CompositionResult ;
				// Selecting a skill on the result panel reports FinishedStep to the guide.
				ins.SetOnSelectCallback( tutorialGuide.FinishedStep );
				GameObject target = ins.GetSelectSkill() ;
				if( target == null ) {
					TutorialNavi();
				} else {
					List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( target ) };
					this.tutorialGuide.UINavigate( tgt , TutorialNavi );
				}
			}
			break;
			
			case 20:
			{
				CompositionResult ins = currentContent as CompositionResult ;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.SkillSetOKButton()  ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 21:
			{
				// (かくにん)
				CompositionResult ins = currentContent as CompositionResult ;
				List<TutorialGuide.UIParts> tgt = new List<TutorialGuide.UIParts>() { new TutorialGuide.UIParts( ins.ConfirmOKButton()  ) };
				this.tutorialGuide.UINavigate( tgt , TutorialNavi );
			}
			break;
			
			case 22:
				// キラキラタップ待ち
				this.tutorialGuide.HideNaviChar();
				this.tutorialGuide.TapWait( TutorialNavi );
				break;
			
			case 23:
				this.tutorialGuide.CharNavigate( this.tutorialGuide.GetCharScenario( 7 ) , TutorialNavi );
				break;
			
			case 24:
			{
				// チュートリアル終了
				MonoSingleton< SceneManager >.instance.SendMessageAll( "OnFinishedTutorialScene" , this );
			}
			break;
		}
		
	}

	private void DelayFinishedStep()
	{
		// Invoke finds the method by its name string after 0.3 seconds, so renaming
		// InvokeFinishedStep makes this call do nothing.
		Invoke( "InvokeFinishedStep" , 0.3f );
	}
	private void InvokeFinishedStep()
	{
		tutorialGuide.FinishedStep();
	}

	private void OnSelectedMaterial()
	{
		tutorialGuide.FinishedStep();
	}

	#endregion

}
