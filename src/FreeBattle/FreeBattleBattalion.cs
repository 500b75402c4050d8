/*
 * Runs the battalion free-battle panel, from loading its navigator through playing a
 * server-decided set of battles to showing the result. IsReady requests the panel data.
 * OnReceiveProtocol parses it into NaviData and queues the navigator, voice and start-banner
 * assets, and OnLoadAsset then calls OnShowReady. The battle button opens the entry popup. An
 * "exec" close posts the chosen party and mode, and the response is parsed into ResultRata, whose
 * directions are played one by one. The battleCount field indexes the current direction and is
 * shared by BattleStart, OnStartBattle and NextBattle. The normal/tournament mode lives in
 * parent.battalionTournament and is set through OnPressToggle.
 */
using UnityEngine;
using ProtocolService;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace FreeBattle
{
    public class FreeBattleBattalion : BattlePanel
    {
        /// <summary>
        /// One loader is shared by the navigator, voice clips and start banner. It is also handed
        /// to startPopup.Show, so the banner spine must already be queued here.
        /// </summary>
        [SerializeField] private AssetBundleLoader loader;
        [SerializeField] private ColosseumNavi naviChar;
        [SerializeField] private UIToggle normalToggle;
        [SerializeField] private UIToggle tournamentToggle;        
        [SerializeField] private GameObject mainPanel;
        [SerializeField] private GameObject maskPanel;
        [SerializeField] private FreeBattleBattalionEntry selectPopup;
        [SerializeField] private FreeBattleBattalionStart startPopup;
        [SerializeField] private FreeBattleBattalionResult resultPopup;
        /// <summary>
        /// Set by OnReceiveProtocol. OnActive reads its voice table, so the response must have
        /// arrived before the panel is activated.
        /// </summary>
        NaviData naviData;
        /// <summary>
        /// Zero-based index into resultData.directions. The start banner shows battleCount+1, so
        /// index 0 is displayed as battle 1.
        /// </summary>
        private int battleCount;
        private ResultRata resultData;   
        /// <summary>
        /// Holds the parsed response of a battle request. resultType starts at 1, may be replaced
        /// by the first direction's value, and is then replaced again by the "result" block if that
        /// block carries result_type.
        /// </summary>
        public class ResultRata
        {
            public bool win;
            public int resultType = 1;
            public int navi_id = 1;
            public string navi_pos;
            public string resultText = string.Empty;
            public List<ColosseumData.NaviAction> action = new List<ColosseumData.NaviAction>();
            public List<BattleData.BattleDirection> directions = new List<BattleData.BattleDirection>();
            public BattleData.UserInfo enemyData;

            public ResultRata ( IDictionary<string, object> data )
            {
                if( data == null )
                {
                    return;
                }
                object obj;
                if( data.TryGetValue( "naviact", out obj ) )
                {
                    // Each array element is read as a dictionary and turned into a NaviAction,
                    // keeping server order. The result popup uses these actions for the navigator.
                    foreach( var o in( obj as object[] ) )
                    {
                        action.Add( new ColosseumData.NaviAction( o as IDictionary<string, object> ) );
                    }
                }
                if( data.TryGetValue( "battle_list", out obj ) )
                {
                    foreach( var o in( obj as object[] ) )
                    {
                        // Each element becomes one battle direction. The panel plays them in list
                        // order, one start banner per entry.
                        directions.Add( new BattleData.BattleDirection( o as IDictionary<string, object> ) );
                    }
                }
                // The first direction supplies the enemy shown on the result popup and a fallback
                // resultType. For example, if directions[0].resultType is 3 and result_type is
                // "2", the final value is 2, because the result block is parsed afterwards.
                if( directions.Count > 0 )
                {
                    enemyData = directions[0].enemyInfo;
                    resultType = directions[0].resultType;
                }
                if( data.TryGetValue( "result", out obj ) )
                {
                    IDictionary<string, object> dic = obj as IDictionary<string, object>;
                    if( dic.TryGetValue( "win", out obj ) )
                    {
                        // A win counts only when the value prints exactly as "1". Any other text,
                        // such as "0" or "true", leaves win false.
                        win = ( obj.ToString() == "1" );
                    }
                    if( dic.TryGetValue( "result_type", out obj ) )
                    {
                        resultType = int.Parse( obj.ToString() );
                    }
                    if( dic.TryGetValue( "navi_id", out obj ) )
                    {
                        navi_id = int.Parse( obj.ToString() );
                    }
                    if( dic.TryGetValue( "detail", out obj ) )
                    {
                        // The "detail" text becomes the result popup's resultLabel text.
                        resultText = obj.ToString();
                    }
                    if( dic.TryGetValue( "navi_pos", out obj ) )
                    {
                        // Kept as text. The result popup parses it as an integer Y position for
                        // the navigator.
                        navi_pos = obj.ToString();
                    }
                }
            }

        }

        /// <summary>
        /// Navigator setup for the panel: its id, its actions, voice entries keyed by the server's
        /// keys, and an optional vertical position.
        /// </summary>
        public class NaviData
        {
            public int navi_id;
            public string navi_pos;
            public List<ColosseumData.NaviAction> naviActions = new List<ColosseumData.NaviAction>();
            public Dictionary<string, ColosseumData.VoiceData> voice = new Dictionary<string, ColosseumData.VoiceData>();
            public NaviData( IDictionary<string, object> data )
            {
                if( data == null )
                {
                    return;
                }
                object o;
                if( data.TryGetValue( "navi_id", out o ) )
                {
                    navi_id = int.Parse( o.ToString() );
                }
                if( data.TryGetValue( "naviact", out o ) )
                {
                    foreach( var a in( o as object[] ) )
                    {
                        naviActions.Add( new ColosseumData.NaviAction( a as IDictionary<string, object> ) );
                    }
                }
                if( data.TryGetValue( "voice", out o ) )
                {
                    foreach( var v in( o as IDictionary<string, object> ) )
                    {
                        // Each voice value string builds a VoiceData. Its id later forms the
                        // "voice/<id>" path that OnReceiveProtocol queues and OnActive loads.
                        voice.Add( v.Key, new ColosseumData.VoiceData( v.Value.ToString() ) );
                    }
                }
                if( data.TryGetValue( "navi_pos", out o ) )
                {
                    navi_pos = o.ToString();
                }
            }
        }
        /// <summary>
        /// Never reports ready directly. Readiness continues through OnReceiveProtocol, the asset
        /// load, and OnLoadAsset calling OnShowReady.
        /// </summary>
        public override bool IsReady()
        {
            DefaultService protocol = new DefaultService();
            protocol.url = "freebattle/battalion/";
            protocol.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse( OnReceiveProtocol );
            protocol.isLoading = false;

            ProtocolManager.Request( protocol );

            MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
            return false;
        }

        public void OnReceiveProtocol( ProtocolServiceBase service )
        {
            naviData = new NaviData( service.responseObject.param );

            // The loader is emptied before this visit's navigator, voice and banner assets are
            // queued, so earlier entries are not carried into this load.
            loader.Clear();
            if( !string.IsNullOrEmpty( naviData.navi_pos ) )
            {
                // navi_pos gives only the Y offset; X is fixed at -160. For example, "40" places
                // the navigator at (-160, 40, 0). int.Parse throws on non-integer text.
                naviChar.transform.localPosition = new Vector3( -160, int.Parse( naviData.navi_pos ), 0 );
            }
            naviChar.AddAssets( loader, naviData.navi_id, naviData.naviActions );
            foreach( var data in naviData.voice.Values )
            {
                // The path must match the "voice/"+id key that OnActive passes to LoadObject.
                loader.Add( "voice/"+data.id );
            }
            // Queues the start banner's spine now, so FreeBattleBattalionStart can build it from
            // this loader during battles.
            loader.Add( startPopup.spineName );
            MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
            loader.Load( true );
        }

        public override void OnLoadAsset()
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0, false );

            OnShowReady();
        }

        /// <summary>
        /// Shows the main panel and re-syncs the toggles with the stored mode. It then builds
        /// navigator pose "001" and attaches the loaded clip to every voice entry.
        /// </summary>
        public override void OnActive()
        {
            mainPanel.SetActive( true );
            maskPanel.SetActive( false );
            if( parent.battalionTournament )
            {
                // Passing a toggle's own GameObject reuses OnPressToggle's name check. This relies
                // on the tournament toggle's object being named "tournament".
                OnPressToggle( tournamentToggle.gameObject );
            }
            else
            {
                OnPressToggle( normalToggle.gameObject );
            }
            naviChar.LoadAssets( loader, "001" );
            foreach( var data in naviData.voice.Values )
            {
                data.clip = ( loader.LoadObject( "voice/"+data.id, data.id ) as AudioClip );
            }
        }

        public void OnPressButton( GameObject obj )
        {
            // Branches on the pressed object's name: "party", "battle" or "history". Any other
            // name does nothing.
            if( obj.name == "party" )
            {
                // The party editor is booted with a return parameter that leads back to this
                // scene's battalion content.
                MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.PartyBnEdit, new PartyBn.BootParam( SceneId.FreeBattle, new BootParam( BattlePanel.CONTENT.BATTALION ) ) );
            }
            else if( obj.name == "battle" )
            {
                mainPanel.SetActive( false );
                maskPanel.SetActive( false );

                // The main panel stays hidden while the entry popup is open. OnCloseEntry restores
                // it unless a battle request is sent.
                selectPopup.Show( OnCloseEntry );
            }
            else if( obj.name == "history" )
            {
                SetContent( CONTENT.HISTORY, null );
            }
        }

        /// <summary>
        /// obj is the name of the button that closed the entry popup. OnResultFinished also calls
        /// this with "exec" to request another battle with the pgid already stored on selectPopup.
        /// </summary>
        private void OnCloseEntry(object obj)
        {
            if( obj.ToString() == "exec" )
            {
                DefaultService protocol = new DefaultService();
                protocol.url = "freebattle/battalion/battle/";
                // pgid is set by the entry popup's start button. On "continue", the previous
                // selection is sent again.
                protocol.request.param.Add( "pgid",selectPopup.pgid );
                // Mode is sent as "0" for normal and "1" for tournament, taken from the shared
                // parent flag.
                switch( parent.battalionTournament )
                {
                    default:
                    case false:
                        protocol.request.param.Add( "type","0" );
                        break;
                    case true:
                        protocol.request.param.Add( "type","1" );
                        break;
                }
                protocol.onRecieveResponse += new ProtocolServiceBase.OnRecieveResponse( OnReceiveExecProtocol );
                protocol.isLoading = false;

                ProtocolManager.Request( protocol );

                MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
            }
            else
            {
                mainPanel.SetActive( true );
                maskPanel.SetActive( false );
            }
        }

        public void OnReceiveExecProtocol( ProtocolServiceBase service )
        {
            MonoSingleton<SceneManager>.instance.HideLoading(0, false );

            // Reset for every new response, so playback always starts at the first direction.
            battleCount = 0;
            resultData = new ResultRata(service.responseObject.param);

            // BattleStart returns false only when the response has no directions. In that case the
            // main panel returns instead of the result popup.
            if( !BattleStart() )
            {
                mainPanel.SetActive( true );
                maskPanel.SetActive( false );
            }
        }

        bool BattleStart()
        {
            // One banner is shown per direction. With 3 directions, the banner shows counts 1, 2
            // and 3 before each battle.
            if( battleCount < resultData.directions.Count )
            {
                MonoSingleton<SceneManager>.instance.HideHeader(false );
                MonoSingleton<SceneManager>.instance.HideFooter(false );
                maskPanel.SetActive( true );
                // The banner calls OnStartBattle when its animation completes, when it is tapped,
                // or when its fallback timer fires.
                startPopup.Show( battleCount+1, loader, OnStartBattle );
                return true;
            }
            return false;
        }
        private void OnStartBattle()
        {
            MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT, 0f );
            // Runs the direction at the current index through the inherited ExecuteBattle, with
            // the connect overlay shown.
            ExecuteBattle( resultData.directions[battleCount]);
        }

        /// <summary>
        /// Advancing is deferred to the next Update frame. base.OnBattleFinished is not called
        /// here; it runs only when the player leaves the result popup.
        /// </summary>
        public override void OnBattleFinished()
        {
            Observable.NextFrame( FrameCountType.Update ).Subscribe(_ =>
            {
                NextBattle();
            } );
        }
        void NextBattle()
        {
            // After the last battle the index equals the direction count. BattleStart then fails,
            // and the result popup is shown.
            battleCount++;
            if( !BattleStart() )
            {
                maskPanel.SetActive( false );
                resultPopup.Show( resultData, parent.battalionTournament, OnResultFinished );
            }
        }

        /// <summary>
        /// name is the button name from the result popup. "replay" plays the stored directions
        /// again without a request. "continue" requests a fresh battle. Any other name runs the
        /// base finish and shows the main panel.
        /// </summary>
        public void OnResultFinished( string name )
        {
            if( name == "replay" )
            {
                battleCount = 0;
                BattleStart();
            }
            else if( name == "continue" )
            {
                OnCloseEntry( "exec" );
                return;
            }
            else
            {
                base.OnBattleFinished();
                mainPanel.SetActive( true );
            }
        }

        /// <summary>
        /// Only an object named "tournament" selects tournament mode; any other name selects
        /// normal. Both toggles are set so that exactly one is on.
        /// </summary>
        public void OnPressToggle( GameObject obj )
        {
            if( obj.name == "tournament" )
            {
                normalToggle.value = false;
                tournamentToggle.value = true;
                parent.battalionTournament = true;
            }
            else
            {
                normalToggle.value = true;
                tournamentToggle.value = false;
                parent.battalionTournament = false;
            }
        }
    }
}
