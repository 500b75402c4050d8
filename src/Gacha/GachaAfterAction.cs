/*
 * Drives a pop-up shown around a gacha pull that can send the player to another scene. Init reads
 * an action id, image URL and title from a data dictionary and picks which buttons appear. Show
 * then clears willAct and, if a URL was given, starts a coroutine that downloads the image and
 * fits it to the scroll panel's width. OnClickGoButton hides the pop-up and changes scene by the
 * stored id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Commons;

namespace Gacha
{
    ///////////////////////////////////////////////////////////////////////////
    // UI ガチャ直前確認＆ガチャ後アクション
    public class GachaAfterAction : MonoBehaviour
    {
        /// <summary>
        /// Init casts a parsed integer to this enum, so declaration order fixes each number: NONE
        /// is 0, POPUP_ONLY 1, GOTO_STRUCT_PARTY 2, and so on.
        /// </summary>
        public enum AfterActionIDs
        {
            NONE,
            POPUP_ONLY,
            GOTO_STRUCT_PARTY,  // 編成しにパック
            GOTO_MISSION_DAILY, // デイリーミッション
            GOTO_MISSION_NORMAL,// ノーマルミッション
            GOTO_MISSION_EVENT, // イベントミッション
            GOTO_MISSION_GUILD, // ギルドミッション
            GOTO_QUEST_NORMAL,  // ノーマルクエスト
            GOTO_QUEST_EVENT,   // イベントクエスト
            GOTO_QUEST_SPECIAL, // スペシャルクエスト
        }

        [SerializeField] private UITexture      texture = null;
        [SerializeField] private UIScrollView scrollView = null;
        [SerializeField] private UISlider        scrollBar = null;

        [SerializeField] private UILabel       dlgTitle = null;

        [SerializeField] private LongTap        YesButton = null;
        [SerializeField] private LongTap         NoButton = null;
        [SerializeField] private LongTap   centerNoButton = null;

        /// <summary>
        /// NONE and POPUP_ONLY have no case in OnClickGoButton, so for them the Go button only
        /// hides the pop-up.
        /// </summary>
        private AfterActionIDs  actionID = AfterActionIDs.NONE;
        private string             imgURL = string.Empty;
        /// <summary>
        /// Init sets this true for any id but NONE, and Show resets it to false, so it reads true
        /// only between those two calls.
        /// </summary>
        private bool            _willAct = false;

        public bool willAct { get { return _willAct; } }

        /// <summary>
        /// Each key is optional, and a missing one keeps the previous value, so a second Init can
        /// carry over an old URL or title. int.Parse throws on a non-numeric id, and a number
        /// outside the enum matches no switch case.
        /// </summary>
        internal void Init( IDictionary<string, object> data )
        {
            object actionID, imgURL;

            if (data.TryGetValue("after_action_id",     out actionID))
                this.actionID = (AfterActionIDs)int.Parse( actionID.ToString() );
            if (data.TryGetValue("after_action_img_url", out imgURL))
                this.imgURL = imgURL.ToString();
            if (data.TryGetValue("after_action_dlg_title", out imgURL))
                this.dlgTitle.text = imgURL.ToString();
            
            _willAct              = this.actionID != AfterActionIDs.NONE;
            // POPUP_ONLY shows a single centred No button instead of the Yes/No pair, while every
            // other id, NONE included, shows the pair.
            YesButton.gameObject.SetActive(this.actionID != AfterActionIDs.POPUP_ONLY);
            NoButton.gameObject.SetActive(this.actionID != AfterActionIDs.POPUP_ONLY);
            centerNoButton.gameObject.SetActive(this.actionID == AfterActionIDs.POPUP_ONLY);
        }

        internal void Show()
        {
            gameObject.SetActive( true );
            _willAct = false;

            // With no URL nothing is downloaded, and the texture and scroll position stay as they
            // were.
            if (string.IsNullOrEmpty(imgURL)) return;
            else                              StartCoroutine( this.DownloadImage() );
        }

        internal void Hide()
        {
            gameObject.SetActive( false );
        }

        internal IEnumerator DownloadImage()
        {
            // The filtered path is appended straight to the protocol domain, with no separator
            // added between them.
            string fullUrl = string.Format( "{0}{1}",  MonoSingleton<ProtocolManager>.instance.GetDomain(), CommonURL.Filter(imgURL) );
            using (var www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(fullUrl) as UnityEngine.Networking.UnityWebRequest) {
                yield return www.SendWebRequest();
                // A failed request leaves mainTexture unchanged, so the sizing below works on
                // whatever texture was already set.
                if (www.isNetworkError || www.isHttpError) {
                } else {
                    texture.mainTexture = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
                }
            }

            // Scales to the panel's clip width and keeps the aspect ratio. For example, a
            // 1000x2000 image in a 500-wide panel becomes 500x1000. The width check prevents a
            // division by zero.
            if (texture.mainTexture != null  && texture.mainTexture.width > 0) {
                float panelWidth = scrollView.GetComponent<UIPanel>().finalClipRegion.z;
                texture.height = (int)((float)texture.mainTexture.height * panelWidth / (float)texture.mainTexture.width);
                texture.width  = (int)panelWidth;
                texture.ResizeCollider();
            }
            // Runs even when no new image was loaded, returning the view and the scrollbar to
            // their start.
            scrollView.ResetPosition();
            scrollBar.value = 0f;
        }

        public void OnClickGoButton()
        {
            // Hiding comes first, so the pop-up closes for every id, including those with no case
            // below.
            gameObject.SetActive( false );

            switch (actionID) {
                case AfterActionIDs.GOTO_STRUCT_PARTY:
                    MonoSingleton<SceneManager>.instance.GetFooter().SetActiveButton( Footer.TYPE.SHOP );
                    MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.ShopBasic, new ShopBase.BootParam(ShopData.SHOPTYPE.PACK) );
                    break;
                case AfterActionIDs.GOTO_MISSION_DAILY:
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, new MypageData.bootFromGachaAfterActionParam()
                        { missionCategory = MissionData.Category.DAILY, action = MypageData.bootFromGachaAfterActionParam.ActionKind.MISSION });
                    break;
                case AfterActionIDs.GOTO_MISSION_EVENT:
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, new MypageData.bootFromGachaAfterActionParam()
                        { missionCategory = MissionData.Category.EVENT, action = MypageData.bootFromGachaAfterActionParam.ActionKind.MISSION });
                    break;
                case AfterActionIDs.GOTO_MISSION_NORMAL:
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, new MypageData.bootFromGachaAfterActionParam()
                        { missionCategory = MissionData.Category.NORMAL, action = MypageData.bootFromGachaAfterActionParam.ActionKind.MISSION });
                    break;
                case AfterActionIDs.GOTO_MISSION_GUILD:
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage, new MypageData.bootFromGachaAfterActionParam()
                        { missionCategory = MissionData.Category.GUILD, action = MypageData.bootFromGachaAfterActionParam.ActionKind.MISSION });
                    break;
                case AfterActionIDs.GOTO_QUEST_NORMAL:
                    // Normal quests open with a null boot parameter, while event and special
                    // quests share the Event scene and differ only by isSpecialQuest.
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Quest, null);
                    break;
                case AfterActionIDs.GOTO_QUEST_EVENT:
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Event, new EventQuestBootParam() { isSpecialQuest = false });
                    break;
                case AfterActionIDs.GOTO_QUEST_SPECIAL:
                    MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Event, new EventQuestBootParam() { isSpecialQuest = true });
                    break;
            }
        }
    }
}
