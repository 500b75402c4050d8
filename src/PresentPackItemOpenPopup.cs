/*
 * Drives the popup that opens a pack present, which has a confirm, a success and a failure view.
 * Show stores the calling scene, the loaders and the item, hides all three views and opens on
 * confirm. OnClickPackOpen posts the item's id to "present/packopen/". The response hides the
 * overlay and the confirm view, then picks success or failure depending on whether a "success" key
 * is present. On success it keeps a PackParty built from the response and refreshes the active
 * tab. The two follow-up buttons act only when that PackParty exists: one moves to party editing
 * with it, and the other shows its manual description as an alert.
 */
using UnityEngine;
using System.Collections;

using LitJson;

using Protocol;
using System;
using System.Collections.Generic;

public class PresentPackItemOpenPopup : MonoBehaviour
{
    /// <summary>
    /// BaseView and each derived view carry the Serializable attribute, which lets baseGroup
    /// be set in the inspector.
    /// </summary>
    [Serializable]
    class BaseView
    {
        [SerializeField]
        private GameObject baseGroup;
        /// <summary>
        /// Each derived view fills in its own content in an overloaded Show and then calls this to
        /// make its group visible.
        /// </summary>
        public virtual void Show()
        {
            baseGroup.SetActive(true);
        }
        public void Hide()
        {
            baseGroup.SetActive(false);
        }
    }

    [Serializable]
    class ConfirmView : BaseView
    {
        [SerializeField]
        private ItemIcon itemIcon;
        [SerializeField]
        private UILabel label1;

        public void Show(BonusData.Loaders loaders, BonusData.Item item)
        {
            itemIcon.Init(loaders.itemAsset, item.getCategory_ToItemIcon(), item.type, (int)item.mid);
            // If the item name is "A", this shows "Aを開封しますか?".
            label1.text = string.Format("{0}を開封しますか?", item.name);
            Show();
        }
    }
    
    [Serializable]
    class SuccessView : BaseView
    {
        [SerializeField]
        private ItemIcon itemIcon;
        [SerializeField]
        private UILabel label;

        public void Show(BonusData.Loaders loaders, BonusData.Item item, IDictionary<string, object> data)
        {
            itemIcon.Init(loaders.itemAsset, item.getCategory_ToItemIcon(), item.type, (int)item.mid);
            // Argument {0} is a line break and {1} is the item name, so the prompt spans two
            // lines.
            label.text = string.Format("{1}を{0}パーティに設定することができます。{0}自動設定しますか ? ", Environment.NewLine, item.name);
            Show();
        }
    }

    [Serializable]
    class FailureView : BaseView
    {
        [SerializeField]
        private ItemIcon itemIcon;
        [SerializeField]
        private UILabel label;

        public void Show(BonusData.Loaders loaders, BonusData.Item item, IDictionary<string, object> data)
        {
            itemIcon.Init(loaders.itemAsset, item.getCategory_ToItemIcon(), item.type, (int)item.mid);
            object obj;
            // Any count missing from the response shows as 0. For example, own_card 95 and
            // card_limit 100 give "95 / 100" on the card line, with the accessory counts on the
            // next line.
            label.text = string.Format
            (
                "　　カード所持枠: {1} / {2}{0}アクセサリ所持枠: {3} / {4}"
                , Environment.NewLine
                , data.TryGetValue("own_card", out obj) ? obj.ToString() : 0.ToString()
                , data.TryGetValue("card_limit", out obj) ? obj.ToString() : 0.ToString()
                , data.TryGetValue("own_accs", out obj) ? obj.ToString() : 0.ToString()
                , data.TryGetValue("accs_limit", out obj) ? obj.ToString() : 0.ToString()
            );
            Show();
        }
    }

    [SerializeField]
    private ConfirmView confirmView;
    [SerializeField]
    private SuccessView successView;
    [SerializeField]
    private FailureView failureView;

    private BonusData.Loaders loaders;
    private PresentData.Item data;
    private PartyData.PackParty packParty;
    private Present root;

    public void Show(Present root, BonusData.Loaders loaders, PresentData.Item data)
    {
        this.root = root;
        this.loaders = loaders;
        this.data = data;

        // Hiding all three first clears a success or failure view left over from the previous
        // pack.
        confirmView.Hide();
        successView.Hide();
        failureView.Hide();

        gameObject.SetActive(true);

        confirmView.Show(loaders, data);
    }

    public void OnTapCancel()
    {
        gameObject.SetActive(false);
    }

    public void OnClickPackOpen()
    {
        // packParty is reset so that both follow-up buttons do nothing until a new success
        // response arrives.
        packParty = null;

        ProtocolService.DefaultService service = new ProtocolService.DefaultService();
        service.url = "present/packopen/";
        service.request.param.Add("id", data.id);
        service.onRecieveResponse += (ProtocolService.ProtocolServiceBase response) =>
        {
            MonoSingleton<SceneManager>.instance.HideLoading();

            confirmView.Hide();

            IDictionary<string, object> data_packopen = response.responseObject.param;
            object obj;
            // Only the presence of the key is checked, not its value.
            if (data_packopen.TryGetValue("success", out obj))
            {
                successView.Show(loaders, data, data_packopen);
                packParty = new PartyData.PackParty(data_packopen);
                // The active tab is asked for its index again so that the list reflects the opened
                // pack.
                root.ActiveTabView.RequestIndex(true);
            }
            else
            {
                failureView.Show(loaders, data, data_packopen);
            }
        };

        // As in Present.requestProtocol, the overlay is shown by hand here and hidden at the start
        // of the response handler.
        service.isLoading = false;
        ProtocolManager.Request(service);
        MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    public void OnClickSetPartyPack()
    {
        if (packParty != null)
        {
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.PartyEdit, packParty);
        }
    }

    public void OnClickNotSetPartyPack()
    {
        // The alert needs both a stored pack party and a non-empty description.
        if (packParty != null && !string.IsNullOrEmpty(packParty.manual_desc))
        {
            Alert.cautionDesc = packParty.manual_desc;
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
        }
    }
}
