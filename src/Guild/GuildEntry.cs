/*
 * Drives the guild entry screen. On scene start it requests "guild/". A non-zero status sends the
 * reply to the guild home scene; otherwise it queues the background, navigator and tutorial
 * assets, then shows the main view and plays the opening once they load. The search, favourite and
 * scout buttons each send a "guild/search/" request whose reply opens a list popup, and the three
 * creation popups feed their values into a "guild/create/" request. The main view and the shared
 * popupBase are toggled as a pair around every popup, and reloadFlag makes the dialog's OK button
 * restart the whole load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtocolService;
using Commons;
using Guild;
using System;

namespace Guild {
    // ギルド画面メイン: ギルド拠点
    public class GuildEntry : MonoBehaviour {
        //--------------------------------------------------------------------------------------
        // PUBLIC変数
        //--------------------------------------------------------------------------------------
        [SerializeField]
        public AssetBundleLoader loader;            //アセットローダー
        //--------------------------------------------------------------------------------------
        // SERIALIZED FIELD
        //--------------------------------------------------------------------------------------
        [SerializeField]
        private GameObject main;                    //メイン画面
        /// <summary>
        /// Receives its texture only in OnLoadAsset, after the bundle queued in OnReceiveEntry has
        /// loaded.
        /// </summary>
        [SerializeField]
        private UITexture bgTexture;  //背景テクスチャ
        /// <summary>
        /// Shared backdrop behind every popup and the message dialog; each open path turns it on,
        /// and ClosePopup, OnClickDialogOk or OnErrorCreateGuild turn it off.
        /// </summary>
        [SerializeField]
        private GameObject popupBase;          //メインポップアップ
        [SerializeField]
        private GuildNavi naviChar;                 //ナビキャラクター
        [SerializeField]
        private GameObject mainBG;                       //本体画面背景画像
        [SerializeField]
        private GameObject mainUI;                       //本体画面UI
        /// <summary>
        /// Shows entryData.scoutCount; it is refreshed by DispScoutCount after the entry reply and
        /// again by UpdateScoutCount.
        /// </summary>
        [SerializeField]
        private NoticeNumPrefab scoutNumPrefab;     //速報件数表示プレハブ
        //--------------------------------------------------------------------------------------
        // サブポップアップ
        //--------------------------------------------------------------------------------------
        [SerializeField]
        private GuildPopupSearch popupSaerch;           // 検索選択
        [SerializeField]
        private GuildPopupSearchList popupSearchList;   // 検索リスト
        [SerializeField]
        private GuildPopupScoutList popupScoutList;     // 速報リスト
        [SerializeField]
        private GuildPopupDetail popupDetail;           // ギルド詳細
        [SerializeField]
        public GuildPopupCreateName popupCreateName;    // ギルド設立:名前入力
        [SerializeField]
        public GuildPopupCreatePolicy popupCreatePolicy;    // ギルド設立:方針入力
        [SerializeField]
        public GuildPopupCreateConfirm popupCreateConfirm;    // ギルド設立:確認入力
        //--------------------------------------------------------------------------------------
        // プレハブパーツ
        //--------------------------------------------------------------------------------------
        [SerializeField]
        public GameObject guildPrefab;              // ギルドインスタンス

        //--------------------------------------------------------------------------------------
        // オープニングアニメーション制御
        //--------------------------------------------------------------------------------------
        [SerializeField]
        private UIPlayAnimation openingAnim;        //メイン画面再生用
        /// <summary>
        /// Both gear tweens stay idle during the opening and are enabled only in EndOpening.
        /// </summary>
        [SerializeField]
        private TweenRotation gear1;                //ギア１
        [SerializeField]
        private TweenRotation gear2;                //ギア２
        /// <summary>
        /// Blocks UI input from Awake until EndOpening turns it off, half a second after the
        /// opening finishes.
        /// </summary>
        [SerializeField]
        private GameObject uiMask;                  //UIが演出に重ならないようにマスク.
        /// <summary>
        /// Wraps the shared loader; a new instance replaces it on each successful entry reply.
        /// </summary>
        public BonusData.Loaders loaders;
        /// <summary>
        /// Stays null until the first successful entry reply, which is why UpdateScoutCount and
        /// DispScoutCount check it before use.
        /// </summary>
        private GuildData.GuildEntryData entryData;
        /// <summary>
        /// One dialog is reused for every result message; its OK handlers are cleared and replaced
        /// before each use so an earlier callback never fires.
        /// </summary>
        [SerializeField]
        private GuildMessageDialog msgDialog;       // メッセージダイアログ
        //--------------------------------------------------------------------------------------
        // チュートリアル
        //--------------------------------------------------------------------------------------
        [SerializeField]
        private TutorialGuide tutorialGuide;
        //--------------------------------------------------------------------------------------
        // 内部変数
        //--------------------------------------------------------------------------------------
        private bool reloadFlag;    // リロードフラグ
        //--------------------------------------------------------------------------------------
        // 初期化
        //--------------------------------------------------------------------------------------
        void Awake()
        {
            // инициализация переменных
            this.reloadFlag = false;
            // главный интерфейс скрыт
            main.gameObject.SetActive(false);

            // отключить поиск
            popupSaerch.gameObject.SetActive(false);

            // отключить создание 1
            popupCreateName.gameObject.SetActive(false);

            // включить маску, охватывающую всю анимацию
            uiMask.SetActive(true);
            // The background and UI parts start active so later SetActiveMain calls only toggle
            // them; main itself stays inactive until OnLoadAsset.
            mainBG.SetActive(true);
            
            // включить основной интерфейс
            mainUI.SetActive(true);
        }

        // シーン削除時コールバック
        public void OnRemoveScene() {
            // Stops voice playback so it does not carry on after this scene is removed.
            MonoSingleton<SoundManager>.instance.StopVoice();
        }
        //--------------------------------------------------------------------------------------
        // シーンが開始した時のコールバック
        //--------------------------------------------------------------------------------------
        public void OnStartScene( object param )
        {
            // нижний колонтитул отображается с выбранной кнопкой дома
            MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton( Footer.TYPE.HOME );

            // запрос сети
            DefaultService service = new DefaultService();
            // The reply lands in OnReceiveEntry. A reload from OnClickDialogOk also comes through
            // here, with a null param, which this method does not read.
            service.url = "guild/";
            service.onRecieveResponse += OnReceiveEntry;
            // isLoading is false because the loading overlay is shown by hand below and hidden in
            // OnLoadAsset once the assets are ready, not when the reply arrives.
            service.isLoading = false;

            ProtocolManager.Request( service );

            // лоадинг дисплей
            MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT );
        }

        //--------------------------------------------------------------------------------------
        // 拠点情報取得
        //--------------------------------------------------------------------------------------
        public void OnReceiveEntry( ProtocolServiceBase service )
        {
            // A missing "status" counts as 0, so a reply without it is treated as success; a
            // non-numeric value makes int.Parse throw.
            IDictionary<string, System.Object> param    = service.responseObject.param;
            object objStatus;
            int iStatus                                 = 0;

            // получить статус
            if (param.TryGetValue("status", out objStatus))
                iStatus         = int.Parse( objStatus.ToString() );

            // при ошибке перейти на домашнюю сцену гильдии
            if (0 != iStatus)
            {
                // Any non-zero status leaves this scene and hands the whole reply to the guild
                // home scene, skipping all asset loading below.
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildHome, param);
                return;
            }

            // асинхронная загрузка
            loader.Clear();
            // The loader is cleared first because a reload reuses it; without this, assets queued
            // by the previous request would still be pending.
            loaders = new BonusData.Loaders(loader);

            // фон гильдии
            loader.Add("common_bg/common_bg_15");

            // создать данные
            entryData   = new GuildData.GuildEntryData(param);

            // персонаж навигатора
            naviChar.AddAssets(this.loader, entryData.naviId, entryData.naviActions);
            //--------------------------------------------------------------------------------------
            // мгновенный вывод
            //--------------------------------------------------------------------------------------
            DispScoutCount();
            
            // разобрать информацию первого руководства
            tutorialGuide.ParseFirstGuide(this.loader, param);
            
            // обратный вызов при загрузке ресурсов
            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            // EventDelegate.Set replaces any earlier onLoad handlers, so a reload does not call
            // OnLoadAsset twice. Load must come after every Add above, because the background,
            // navigator and tutorial assets have to be queued before loading starts.
            loader.Load(true);
        }

        //--------------------------------------------------------------------------------------
        // MainActive.
        //--------------------------------------------------------------------------------------
        public void SetActiveMain(bool bActive)
        {
            // The main background and UI always change together; every popup path hides them and
            // every close path shows them again.
            mainBG.SetActive(bActive);
            mainUI.SetActive(bActive);
        }

        //--------------------------------------------------------------------------------------
        // UpdateScoutCount.
        //--------------------------------------------------------------------------------------
        public void UpdateScoutCount(int iCount)
        {
            // A call that arrives before the entry reply is dropped, not stored; the count then
            // comes only from that reply.
            if (entryData != null)
            {
                entryData.scoutCount = iCount;
                
                DispScoutCount();
            }
        }

        //--------------------------------------------------------------------------------------
        // DispScoutCount
        //--------------------------------------------------------------------------------------
        public void DispScoutCount()
        {
            if (entryData != null)
            {
                // Example: a reply with scoutCount 3 followed by UpdateScoutCount(5) initialises
                // the prefab first with 3, then with 5.
                scoutNumPrefab.Init(entryData.scoutCount);
            }
        }

        //--------------------------------------------------------------------------------------
        // ロードが終了した時のコールバック
        //--------------------------------------------------------------------------------------
        public void OnLoadAsset() {
            // фон из загруженных ресурсов
            bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_15", "bg.png") as Texture2D;
            
            // загрузка данных первого руководства
            tutorialGuide.OnLoadFirstGuide( this.loader );
            
            // активный объект
            main.gameObject.SetActive(true);
            
            // информация о символе персонажа
            naviChar.LoadAssets(this.loader, "001");
            
            // вступительная анимация
            openingAnim.Play(true);

            // скрыть Loading
            MonoSingleton<SceneManager>.instance.HideLoading();
        }

        //--------------------------------------------------------------------------------------
        // 演出終了時処理
        //--------------------------------------------------------------------------------------
        // вызывать по кадру
        public void OnFinishedOpening()
        {
             // Invoke looks EndOpening up by name, so renaming that method silently stops the end
             // of the opening. The 0.5 second delay comes before the gears start and the mask
             // lifts.
             Invoke("EndOpening", 0.5f);
        }
        public void EndOpening()
        {
            // активировать ротацию шестеренки
            gear1.enabled = true;
            // The gears spin only after the opening, and lifting the mask here is what first lets
            // the user touch the screen.
            gear2.enabled = true;

            // снять маску анимации
            uiMask.SetActive(false);

            //--------------------------------------------------------------------------------------
            // уведомление
            //--------------------------------------------------------------------------------------
            // запуск первого руководства
            if (tutorialGuide.isFirstGuide )
            {
                // The first guide starts only after the mask is removed, and only when
                // tutorialGuide reports one pending from the entry reply.
                tutorialGuide.StartFirstGuide( 0 );
            }
        }
        //--------------------------------------------------------------------------------------
        // リターンボタン押下時
        //--------------------------------------------------------------------------------------
        public void OnClickReturn() {
            // перейти на мою страницу
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
        }

        //--------------------------------------------------------------------------------------
        // Click PopupSearch.
        //--------------------------------------------------------------------------------------
        public void OnClickPopupSearch()
        {
            // главный диалог
            SetActiveMain(false);

            // фон всплывающего окна
            popupBase.gameObject.SetActive(true);

            // стандартный поиск диалога
            popupSaerch.gameObject.SetActive(true);
            // Passing this lets the search popup call back into this screen.
            this.popupSaerch.Show(this);
        }

        // Click PopupRandomSearch.
        public void OnClickPopupRandamSearch()
        {
            //запрос сети
            DefaultService service = new DefaultService();
            // A plain search with no extra parameters. The favourite and scout variants differ
            // only by fav_flg 1 or 2 and by which reply handler they register.
            service.url = "guild/search/";
            service.onRecieveResponse += OnReceivePopupSearchList;
            service.isLoading = false;

            ProtocolManager.Request(service);

            // лоадинг дисплей
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        // Click PopupFavoriteSearch.
        public void OnClickPopupFavoriteSearch()
        {
            //запрос сети
            DefaultService service = new DefaultService();
            service.url = "guild/search/";
            // Same request as the plain search plus fav_flg 1; its reply goes to the same list
            // handler.
            service.request.param.Add("fav_flg", 1);
            service.onRecieveResponse += OnReceivePopupSearchList;
            service.isLoading = false;

            ProtocolManager.Request(service);

            // лоадинг дисплей
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        // Click PopupScoutSearch.
        public void OnClickPopupScoutSearch()
        {
            //запрос сети
            DefaultService service = new DefaultService();
            service.url = "guild/search/";
            service.request.param.Add("fav_flg", 2);
            // fav_flg 2 uses its own handler, which opens the scout list popup instead of the
            // search list.
            service.onRecieveResponse += OnReceivePopupScoutList;
            service.isLoading = false;

            ProtocolManager.Request(service);

            // лоадинг дисплей
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        // получить результаты поиска
        public void OnReceivePopupSearchList( ProtocolServiceBase service )
        {
            // обновить флаг
            this.reloadFlag = false;

            // скрыть загрузку
            MonoSingleton<SceneManager>.instance.HideLoading();

            // reloadFlag is reset and the overlay hidden before status is checked, so the overlay
            // closes on the joined-guild branch as well.
            IDictionary<string, System.Object> param    = service.responseObject.param;
            object objStatus;
            int iStatus                                 = 0;
            if (param.TryGetValue("status", out objStatus))
                iStatus         = int.Parse( objStatus.ToString() );

            // オープンしてるギルドを持っている場合
            if( 0 != iStatus)
            {
                // A non-zero status goes to JoinedGuild, which shows a dialog only when the reply
                // carries a positive gid. "OnClickDialogOk" is a method name resolved on this
                // object when OK is pressed.
                JoinedGuild( param, Localization.Get("GLD_SEARCH"), "OnClickDialogOk");
            }
            else
            {
                // гильд найдите список
                if( param.TryGetValue("guild_list", out objStatus) )
                {
                    // A reply with status 0 but no "guild_list" entry shows nothing and leaves the
                    // main view as it was.
                    SetActiveMain(false);
                    
                    // фон всплывающего окна
                    popupBase.gameObject.SetActive(true);

                    // список всплывающих окон
                    popupSearchList.gameObject.SetActive(true);
                    // The raw guild_list object is passed on unparsed; the popup reads it.
                    popupSearchList.Show(objStatus, this, null);
                }
            }
        }

        // получить результаты поиска
        public void OnReceivePopupScoutList( ProtocolServiceBase service )
        {
            // обновить флаг
            this.reloadFlag = false;

            // скрыть загрузку
            MonoSingleton<SceneManager>.instance.HideLoading();

            IDictionary<string, System.Object> param    = service.responseObject.param;
            object objStatus;
            int iStatus                                 = 0;
            if (param.TryGetValue("status", out objStatus))
                iStatus         = int.Parse( objStatus.ToString() );

            // если у вас есть гильдия
            if( 0 != iStatus)
            {
                // Same status handling as the search reply; only the dialog caption key differs.
                JoinedGuild( param, Localization.Get("GLD_SCOUT"), "OnClickDialogOk");
            }
            else
            {
                // гильд найдите список
                if( param.TryGetValue("guild_list", out objStatus) )
                {
                    SetActiveMain(false);
                    
                    // фон всплывающего окна
                    popupBase.gameObject.SetActive(true);

                    // список всплывающих окон
                    popupScoutList.gameObject.SetActive(true);
                    // The null third argument matches the search list call.
                    popupScoutList.Show(objStatus, this, null);
                }
            }
        }

        //--------------------------------------------------------------------------------------
        // ギルド設立ボタン押下イベント
        //--------------------------------------------------------------------------------------
        // Click PopupCreateName.
        public void OnClickPopupCreateName()
        {
            // This is the first creation step; OnReceivePopupCreatePolicy and
            // OnReceivePopupCreateConfirm show the next two, each hiding main and raising
            // popupBase again.
            SetActiveMain(false);

            // фон всплывающего окна
            popupBase.gameObject.SetActive(true);

            // всплывающее окно 1
            popupCreateName.Show( this );
        }

        // Click PopupCreatePolicy.
        public void OnReceivePopupCreatePolicy()
        {
            SetActiveMain(false);

            // фон всплывающего окна
            popupBase.gameObject.SetActive(true);

            // всплывающее окно 2
            popupCreatePolicy.Show( this );
        }

        // Click PopupCreateConfirm.
        public void OnReceivePopupCreateConfirm()
        {
            // The confirm popup displays the Str getters' text, while OnClickPopupCreateGuild
            // later sends the Value getters.
            SetActiveMain(false);

            // фон всплывающего окна
            popupBase.gameObject.SetActive(true);

            // всплывающее окно 3
            popupCreateConfirm.Show( popupCreateName.GetGuildName(), popupCreatePolicy.GetPolicyParamStr(), popupCreatePolicy.GetPolicyBattleStr(), popupCreatePolicy.GetPolicyTensionStr(), popupCreatePolicy.GetPolicyChatStr(), this );
        }

        // ギルド設立ボタン押下時
        public void OnClickPopupCreateGuild()
        {
            //запрос сети
            DefaultService service = new DefaultService();
            // The request is built straight from the name and policy popups, so it sends whatever
            // they hold at the moment the button is pressed.
            service.url = "guild/create/";

            // параметры гильдии
            service.request.param.Add("name", popupCreateName.GetGuildName() );
            service.request.param.Add("policyparam", popupCreatePolicy.GetPolicyParamValue() );
            service.request.param.Add("policybtl", popupCreatePolicy.GetPolicyBattleValue() );
            service.request.param.Add("policytens", popupCreatePolicy.GetPolicyTensionValue() );
            service.request.param.Add("policychat", popupCreatePolicy.GetPolicyChatValue() );

            // The result, including every error case, is handled in OnReceivePopupCreateGuild.
            service.onRecieveResponse += OnReceivePopupCreateGuild;
            service.isLoading = false;

            ProtocolManager.Request(service);

            // лоадинг дисплей
            MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
        }

        // данные о создании гильдии
        public void OnReceivePopupCreateGuild( ProtocolServiceBase service )
        {
            // сброс флагов
            this.reloadFlag = false;

            // скрыть загрузку
            MonoSingleton<SceneManager>.instance.HideLoading();

            // status and insstatus are read separately. insstatus defaults to -1 when missing,
            // which falls into the default error case below.
            IDictionary<string, System.Object> param    = service.responseObject.param;
            object objStatus;

            int iStatus                                 = 0;
            if (param.TryGetValue("status", out objStatus))
                iStatus         = int.Parse( objStatus.ToString() );

            // проверить состояние типа ошибки
            int iInsStatus                              = -1;
            if (param.TryGetValue("insstatus", out objStatus))
                iInsStatus         = int.Parse( objStatus.ToString() );

            // если у вас есть гильдия
            if( 0 != iStatus)
            {
                // The non-zero status check comes first, so an already-joined reply takes priority
                // over any insstatus.
                JoinedGuild( param, Localization.Get("GLD_SETUP"), "OnClickDialogOk" );
            }
            else
            {
                // dialog
                EventDelegate callback  = new EventDelegate();
                // The handler named in each case below is looked up by name on this target when OK
                // is pressed, so these strings must match the method names.
                callback.target = this;

                // creation
                switch(iInsStatus)
                {
                    // success
                    case 0:
                        // Only success sets reloadFlag, so OK then reloads the entry through
                        // OnStartScene; error cases keep the false value set at the top.
                        this.reloadFlag   = true;
                        callback.methodName = "OnClickDialogOk";
                        msgDialog.Init(Localization.Get("GLD_SETUP"), Localization.Get("GLD_SETUP_DONE"));
                        break;
                    // NG ワードあり
                    case 1:
                        // Codes 1 and 3 both return to the name step through
                        // OnErrorNGWordCreateGuild, while code 2 and unknown codes go back to the
                        // main view. Example: insstatus 3 shows the name-in-use message, then OK
                        // reopens name entry.
                        callback.methodName = "OnErrorNGWordCreateGuild";
                        msgDialog.Init(Localization.Get("GLD_SETUP"), Localization.Get("GLD_INCLUDING_NG_WORD"));
                        break;
                    // недостаточно гран
                    case 2:
                        callback.methodName = "OnErrorCreateGuild";
                        msgDialog.Init(Localization.Get("GLD_SETUP"), Localization.Get("GLD_NOT_ENOUGH_GRAN"));
                        break;
                    // уже используемое имя
                    case 3:
                        callback.methodName = "OnErrorNGWordCreateGuild";
                        msgDialog.Init(Localization.Get("GLD_SETUP"), Localization.Get("GLD_NAME_ALREADY_USED"));
                        break;
                    // другое
                    default:
                        callback.methodName = "OnErrorCreateGuild";
                        msgDialog.Init(Localization.Get("GLD_SETUP"), Localization.Get("GLD_ERROR"));
                        break;
                }

                // удалить прежние обработчики
                msgDialog.onOkBtn.Clear();
                // Clearing first means the dialog fires only this callback, not one left over from
                // an earlier message.
                msgDialog.onOkBtn.Add(callback);

                msgDialog.gameObject.SetActive(true);
            }
        }

        // NGワードエラー時
        public void OnErrorNGWordCreateGuild()
        {
            // Reached after insstatus 1 or 3. It closes the dialog and shows the name step again,
            // keeping popupBase up.
            SetActiveMain(false);

            // закрыть окно
            msgDialog.gameObject.SetActive(false);

            // фон всплывающего окна
            popupBase.gameObject.SetActive(true);

            // всплывающее окно 1
            popupCreateName.Show(this);
        }

        // エラー時
        public void OnErrorCreateGuild()
        {
            // закрыть окно
            msgDialog.gameObject.SetActive(false);

            // закрыть всплывающее окно
            popupBase.gameObject.SetActive(false);

            // главный диалог
            SetActiveMain(true);
        }


        /// <summary>
        /// Shows the already-joined dialog only when data has a positive "gid"; with a missing or
        /// zero gid it does nothing and the caller's screen stays as it is. funcName names the
        /// method on this object that OK invokes.
        /// </summary>
        public void JoinedGuild(IDictionary<string, System.Object> data, string caption, string funcName)
        {
            System.Object objGid;
            long lGid   = 0;

            System.Object objGName;
            // A missing gname leaves the name empty, so the message is just the two localised
            // parts joined together.
            string strGName = string.Empty;

            // получить GID
            if (data.TryGetValue("gid", out objGid))
                lGid    = long.Parse(objGid.ToString());
            // получить gname
            if (data.TryGetValue("gname", out objGName))
                strGName = objGName.ToString();

            // если уже состоит в гильдии
            if( lGid > 0 )
            {
                // обновить флаг
                this.reloadFlag   = true;

                // Setting reloadFlag makes OnClickDialogOk restart the entry request once this
                // dialog closes.
                EventDelegate callback  = new EventDelegate(this, funcName);
                msgDialog.onOkBtn.Clear();
                msgDialog.onOkBtn.Add(callback);
                // The message is the CMN_GUILD_S text, then the guild name, then the GLD_JOINED
                // text, joined with no separators.
                msgDialog.Init(caption, Localization.Get("CMN_GUILD_S") + strGName + Localization.Get("GLD_JOINED"));

                // Main is hidden and popupBase raised so the dialog stands alone; OnClickDialogOk
                // reverses both.
                SetActiveMain(false);

                // фон всплывающего окна
                popupBase.gameObject.SetActive(true);

                // отображение
                msgDialog.gameObject.SetActive(true);
            }
        }

        // Close PopupCreateName.
        // всплывающее окно закрыто
        public void ClosePopup()
        {
            // Counterpart of every popup open: hides the shared backdrop and restores the main
            // view.
            popupBase.SetActive(false);
            SetActiveMain(true);
        }

        /// <summary>
        /// Default OK handler for the message dialog. It closes the dialog and backdrop and
        /// restores main. When reloadFlag was set by a successful creation or an already-joined
        /// reply, it also reruns OnStartScene(null) to fetch the entry again.
        /// </summary>
        public void OnClickDialogOk()
        {
            // закрыть всплывающее окно
            msgDialog.gameObject.SetActive(false);

            // закрыть фон
            popupBase.gameObject.SetActive(false);

            // вернуться к главному
            SetActiveMain(true);

            // если это обновление
            if( this.reloadFlag )
            {
                // перезагрузить действие
                OnStartScene(null);
            }
        }
    }
}
