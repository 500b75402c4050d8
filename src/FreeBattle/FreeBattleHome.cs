/*
 * Runs the free battle home screen. It can reload the free battle data, shows buttons according to
 * that data's flags, and routes each button press by GameObject name to another panel or scene. A
 * closed-event banner is downloaded once, cached on the parent, and shown on the closed button
 * with its title. The loading indicator stays up until that banner step finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace FreeBattle
{
    public class FreeBattleHome : BattlePanel
    {
        [SerializeField]
        private AssetBundleLoader   loader;

        [SerializeField]
        private GameObject          adminButtons;
        [SerializeField]
        private Commons.LongTap     subscribeButton;
        [SerializeField]
        private Commons.LongTap     closedButton;
        [SerializeField]
        private UILabel             closedButtonLabel;

        [SerializeField]
        private GameObject          buttonMask;
        [SerializeField]
        private UIPopup             disablePopup;

        public override bool IsReady()
        {
            // Only the fparam string reload triggers a refetch; any other value, including null,
            // keeps the current battleData and reports ready at once. On reload, readiness waits
            // for OnReceiveProtocol, which replaces battleData and calls OnShowReady.
            string fp   = fparam as string;
            if (fp == "reload")
            {
                parent.RequestFreeBattle(OnReceiveProtocol);

                SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
                return false;
            }

            return true;
        }

        public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
        {
            battleData  = new FreeBattleData(service.responseObject.param);

            OnShowReady();
        }

        // 表示タイミング
        public override void OnActive()
        {
            adminButtons.SetActive(battleData.account_flg);
            subscribeButton.gameObject.SetActive(battleData.secret_flg);
            // The closed button starts hidden and only DownloadBannerImage shows it. With no
            // closedImage it stays hidden, and OnLoadImage just closes the loading indicator.
            closedButton.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(battleData.closedImage))
            {
                StartCoroutine(DownloadBannerImage(battleData.closedImage, battleData.closedTitle, OnLoadImage));
            }
            else
            {
                OnLoadImage();
            }

            // 部隊に所属していない場合は一部ボタンを押せないようにする
            buttonMask.SetActive(!battleData.battalion_flg);
        }

        private void OnLoadImage()
        {
            SceneManager.instance.HideLoading(0.0f, false);
        }

        // バナー画像取得
        private IEnumerator DownloadBannerImage(string url, string title, EventDelegate.Callback callback)
        {
            // The texture is downloaded only while the parent has none cached, so later visits
            // reuse it. The request URL is the protocol domain followed by the filtered path.
            if (parent.closedTexture == null)
            {
                url = CommonURL.Filter(url);

                using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(string.Format("{0}{1}", MonoSingleton<ProtocolManager>.instance.GetDomain(), url)))
                {
                    yield return www.SendWebRequest();

                    // A failed download is only logged. The button is still shown with its title
                    // but without a texture, and the callback still runs.
                    if (www.isNetworkError || www.isHttpError)
                    {
                        Debug.LogError("www Error:"+www.error);
                    }
                    else
                    {
                        parent.closedTexture = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
                    }
                }
            }

            closedButton.gameObject.SetActive(true);

            // Sizing the widget to the texture and then resizing its collider keeps the tap area
            // matching the image.
            if (parent.closedTexture != null)
            {
                UITexture   uitex   = closedButton.GetComponent<UITexture>();
                uitex.mainTexture   = parent.closedTexture;
                uitex.MakePixelPerfect();
                uitex.ResizeCollider();
            }
            closedButtonLabel.text  = title;

            if (callback != null)
            {
                callback();
            }
        }

        // ボタン
        public void OnPressButton(GameObject go)
        {
            // Presses are routed by the pressed object's name, and a name not listed here is
            // ignored.
            switch (go.name)
            {
                case "room":
                    SetContent(CONTENT.ROOM);
                    break;
                case "find":
                    SetContent(CONTENT.FIND);
                    break;
                case "party":
                    SetContent(CONTENT.PARTY);
                    break;
                case "guild":
                    SetContent(CONTENT.GUILD);
                    break;
                case "battalion":
                    // The mask also serves as the battalion-membership flag, so while it is up the
                    // battalion button shows disablePopup instead of opening the panel.
                    if (buttonMask.activeSelf)
                    {
                        disablePopup.Show(null);
                    }
                    else
                    {
                        SetContent(CONTENT.BATTALION);
                    }
                    break;
                case "admin":
                    SetContent(CONTENT.ADMIN);
                    break;
                case "choice":
                    SetContent(CONTENT.CHOICEHISTORY);
                    break;
                case "subscribe":
                    SetContent(CONTENT.SUBSCRIBE);
                    break;
                case "closed":
                    // A closedID that is empty or the text 0 opens the CLOSED panel; any other id
                    // is passed to the tournament scene.
                    if (!string.IsNullOrEmpty(battleData.closedID) && battleData.closedID != "0")
                    {
                        // 部隊トーナメントへ遷移
                        SceneManager.instance.ChangeScene(SceneId.Tournament, battleData.closedID);
                    }
                    else
                    {
                        SetContent(CONTENT.CLOSED);
                    }
                    break;
            }
        }
    }
}
