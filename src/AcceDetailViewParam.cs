/*
 * Shows an accessory's stats, level, experience and skill, and drives the level reset flow. Init
 * picks the master panel with base stats, or the normal panel with current and max stats. It sets
 * up the reset popups only for non-master records that have a reset item. The reset button opens
 * the confirm popup when fromAcceList is set; otherwise it opens a popup offering to go to the
 * list. Confirming sends the eid and item fields to the server and shows the reply in the result
 * popup. Closing that popup either restores the button (code 1) or changes to the Party scene.
 * Every handler reads detailData, so Init must run first.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AcceDetailData;
using Commons;

public class AcceDetailViewParam : MonoBehaviour {

    [Serializable]
    private class UIParams
    {
        public UILabel hp;

        public UILabel atk;

        public UILabel def;

        public UILabel agi;
    }

    [Serializable]
    private class ConfirmResetLevelPopup
    {
        [SerializeField]
        private GameObject myself;
        [SerializeField]
        private GameObject popupMask;
        [SerializeField]
        private ItemIcon itemIcon;
        [SerializeField]
        private UILabel explanationLabel;
        [SerializeField]
        private UILabel itemNumLabel;
        [SerializeField]
        private UILabel commentLabel;
        [SerializeField]
        private LongTap yesBtn;

        /// <summary>
        /// The count label shows the owned count and the owned count minus the cost, floored at 0;
        /// for example, 3 owned at cost 1 gives 3 and 2, and 0 owned gives 0 and 0. Yes is enabled
        /// only when owned is at least the cost.
        /// </summary>
        public void Init(BonusData.Loaders loaders, Detail detailData)
        {
            itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.ITEM, detailData.resetLevelItemType, detailData.resetLevelItemMid);
            explanationLabel.text = detailData.resetLevelExplanation;
            commentLabel.text = detailData.resetLevelComment;
            itemNumLabel.text = Localization.Format("ACCE_RESETLEVEL_ITEMUSED_FORMAT",
                detailData.userResetLevelItemNum,
                ((detailData.userResetLevelItemNum - detailData.resetLevelItemCost) > 0) ? (detailData.userResetLevelItemNum - detailData.resetLevelItemCost) : 0);
            yesBtn.isEnabled = (detailData.userResetLevelItemNum >= detailData.resetLevelItemCost);
        }

        public void Show()
        {
            popupMask.SetActive(true);
            myself.SetActive(true);
        }

        /// <summary>
        /// With false, the popup hides but the mask stays active. OnClickConfirmDlgExecute uses
        /// this so the mask remains up until the result popup shows and later clears it.
        /// </summary>
        public void Hide(bool will_mask_also_hide = true)
        {
            myself.SetActive(false);
            popupMask.SetActive(!will_mask_also_hide);
        }
    }

    [Serializable]
    private class ResetResultPopup
    {
        [SerializeField]
        private GameObject myself;
        [SerializeField]
        private GameObject popupMask;
        [SerializeField]
        private UILabel resultDesc;
        /// <summary>
        /// Starts at 1, which OnClickResultDlgClose treats as the case that keeps the user on this
        /// screen.
        /// </summary>
        private int _resultCode = 1;

        public int resultCode
        {
            get { return _resultCode; }
        }

        public void Init(int result_code, string message)
        {
            _resultCode = result_code;
            resultDesc.text = message;
        }

        public void Show()
        {
            popupMask.SetActive(true);
            myself.SetActive(true);
        }

        public void Hide()
        {
            myself.SetActive(false);
            popupMask.SetActive(false);
        }
    }

    [Serializable]
    private class GotoAcceListPopup
    {
        [SerializeField]
        private GameObject myself;
        [SerializeField]
        private GameObject popupMask;
        [SerializeField]
        private UILabel messageLabel;

        public void Init(string message)
        {
            messageLabel.text = message;
        }

        public void Show()
        {
            popupMask.SetActive(true);
            myself.SetActive(true);
        }

        public void Hide()
        {
            myself.SetActive(false);
            popupMask.SetActive(false);
        }
    }

	[SerializeField]
	private UILabel acceLevelLabel;

	[SerializeField]
	private UILabel acceLevel;

	[SerializeField]
	private UILabel nextExp;

	[SerializeField]
	private UISlider expSlider;

	/// <summary>
	/// uiParams holds current values, uiMaxParams holds max values, and uiMasterParams holds master
	/// base values; Init fills only the set matching isMaster.
	/// </summary>
	[SerializeField]
	private UIParams uiParams;

	[SerializeField]
	private UIParams uiMaxParams;

	[SerializeField]
	private UIParams uiMasterParams;

	[SerializeField]
	private GameObject normalPanel;

	[SerializeField]
	private GameObject masterPanel;

	[SerializeField]
	private GameObject skillInfo;

	[SerializeField]
    private UISprite skillRarity;

	[SerializeField]
	private UILabel skillName;

	[SerializeField]
	private UILabel skillDesc;

	[SerializeField]
	private LongTap levelResetButton;

    [SerializeField]
    private GameObject levelResetBtnMask;

    [SerializeField]
    private UILabel levelResetItemName;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIScrollBar scrollBar;

    [SerializeField]
    private ConfirmResetLevelPopup confirmResetLevelPopup;
    [SerializeField]
    private ResetResultPopup resetResultPopup;
    [SerializeField]
    private GotoAcceListPopup gotoAccelistPopup;

    /// <summary>
    /// Set in Init and read by every click and response handler.
    /// </summary>
    private Detail detailData;
    private bool fromAcceList;

	public void Init(AssetBundleLoader loader, Detail data, bool isFromAcceList = false)
	{
        this.detailData = data;
	    this.fromAcceList = isFromAcceList;

		if (data.isMaster)
		{
			this.normalPanel.SetActive(false);
			this.masterPanel.SetActive(true);
			SetParameterText(this.uiMasterParams.hp, data.master.hp);
			SetParameterText(this.uiMasterParams.atk, data.master.atk);
			SetParameterText(this.uiMasterParams.def, data.master.def);
			SetParameterText(this.uiMasterParams.agi, data.master.agi);
			this.acceLevelLabel.text = Localization.Get("POP_MAX_LEVEL_2");
			this.acceLevel.text = data.master.maxlv.ToString();
		}
		else
		{
			this.normalPanel.SetActive(true);
			this.masterPanel.SetActive(false);
			SetParameterText(this.uiParams.hp, data.hp);
			SetParameterText(this.uiParams.atk, data.offense);
			SetParameterText(this.uiParams.def, data.defense);
			SetParameterText(this.uiParams.agi, data.agility);

			SetParameterText(this.uiMaxParams.hp, data.max_hp);
			SetParameterText(this.uiMaxParams.atk, data.max_offense);
			SetParameterText(this.uiMaxParams.def, data.max_defense);
			SetParameterText(this.uiMaxParams.agi, data.max_agility);

			this.acceLevelLabel.text = Localization.Get("CMN_LV_DOT");
			this.acceLevel.text = string.Format("{0}/{1}", data.level, data.maxlevel);
            // At max level it shows "-" and a full bar. Otherwise nextexprate is taken as a
            // percentage; for example, 45 gives a slider value of 0.45.
            if (data.level < data.maxlevel)
            {
                this.nextExp.text = data.nextexp.ToString();
                this.expSlider.value = data.nextexprate / 100f;
            }
            else
            {
                this.nextExp.text = "-";
                this.expSlider.value = 1f;
            }
        }

        // Reset controls are only configured when the record is not master and has a reset item
        // mid. Otherwise the button is hidden and the popups are left uninitialized.
        if (!data.isMaster && data.resetLevelItemMid != 0)
        {
            this.levelResetButton.gameObject.SetActive(true);
            levelResetItemName.text = detailData.resetLevelItemName;
            confirmResetLevelPopup.Init(new BonusData.Loaders(loader), this.detailData);
            gotoAccelistPopup.Init(detailData.gotoAccelistExplanation);
        }
        else
        {
            this.levelResetButton.gameObject.SetActive(false);
        }


        if (data.skill2Master != null)
		{
			this.skillInfo.SetActive(true);
			this.skillRarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.skill2Master.rare, false);
            skillName.text = data.skill2Master.name;
			var text = string.Empty;
			// Builds the description the same way as AcceDetailSkillPanel, with 1-based info lines
			// separated by newlines.
			for (var i = 0; i < data.skill2Master.info.Count; i++)
			{
				text = text + data.skill2Master.GetSkillInfo(i + 1) + Environment.NewLine;
			}
			this.skillDesc.text = text;
		    standbyShowingSkillDescriptions();
		}
		else
		{
			this.skillInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Positive values get a "+" prefix and the #e60012 color; zero and negative values print as-is
	/// in #00479d. For example, 12 gives "+12" and 0 gives "0".
	/// </summary>
	private void SetParameterText(UILabel label, int param)
	{
		Color color;
		if (param > 0)
		{
			label.text = string.Format("+{0}", param);
			ColorUtility.TryParseHtmlString("#e60012", out color);
		}
		else
		{
			label.text = string.Format("{0}", param);
			ColorUtility.TryParseHtmlString("#00479d", out color);
		}
		label.color = color;
	}

	public void OnClickLevelReset()
	{
		// From the list, it opens the confirm popup and hides the button until that popup closes.
		// Otherwise it shows the go-to-list popup, masks the button, and disables it.
		if (fromAcceList)
		{
			confirmResetLevelPopup.Show();
			levelResetButton.gameObject.SetActive(false);
		}
		else
		{
			gotoAccelistPopup.Show();
			levelResetBtnMask.SetActive(true);
			levelResetButton.isEnabled = false;
		}
	}

    public void OnClickConfirmDlgClose()
    {
        confirmResetLevelPopup.Hide(true);
        // Restores the button that OnClickLevelReset hid.
        levelResetButton.gameObject.SetActive(true);
    }

    public void OnClickGotoAccelistDlgClose()
    {
        gotoAccelistPopup.Hide();
        levelResetBtnMask.SetActive(false);
        levelResetButton.isEnabled = true;
    }

    public void OnClickConfirmDlgExecute()
    {
        var request = new ProtocolService.DefaultService();
        request.url = "equipment/reset/level/";
        // The handler is attached before Request is issued. Loading is shown here manually with
        // the CONNECT type and hidden again in OnReceiveResetLevel.
        request.onRecieveResponse += OnReceiveResetLevel;
        request.request.param.Add("eid", detailData.eid);
        request.request.param.Add("item_mid", detailData.resetLevelItemMid);
        request.request.param.Add("item_cost", detailData.resetLevelItemCost);
        request.request.param.Add("item_name", detailData.resetLevelItemName);
        // Keeps the mask up behind the loading indicator while the request is pending.
        confirmResetLevelPopup.Hide(false);
        request.isLoading = false;
        ProtocolManager.Request(request);
        SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
    }

    private void OnReceiveResetLevel(ProtocolService.ProtocolServiceBase service)
    {
        IDictionary<string, object> data = service.responseObject.param;
        // A missing result_code stays 0, which is not 1, so closing the result popup then leads to
        // the Party scene.
        int resultCode = 0;
        string messageText = string.Empty;
        object obj;
        if (data.TryGetValue("result_code", out obj) == true)
        {
            resultCode = int.Parse(obj.ToString());
        }
        if (data.TryGetValue("result_message", out obj) == true)
        {
            messageText = obj.ToString();
        }
        resetResultPopup.Init(resultCode, messageText);
        resetResultPopup.Show();
        SceneManager.instance.HideLoading();
    }

    public void OnClickGotoAccelistExecute()
    {
        // Opens the Party scene in EQUIPDETAIL mode for this accessory's eid.
        var param = new Party.StartupInfo(Party.MODE.EQUIPDETAIL, detailData.eid);
        SceneManager.instance.ChangeScene(SceneId.Party, param);
    }

    public void OnClickResultDlgClose()
    {
        // Code 1 hides the popup and brings the reset button back. Any other code leaves through a
        // scene change without hiding the popup.
        if (resetResultPopup.resultCode == 1)
        {
            resetResultPopup.Hide();
            levelResetButton.gameObject.SetActive(true);
        }
        else
        {
            OnClickGotoAccelistExecute();
        }
    }

    /// <summary>
    /// Call this after setting skillDesc, so the collider and scroll position fit the new text.
    /// </summary>
    public void standbyShowingSkillDescriptions()
    {
        this.skillDesc.ResizeCollider();
        this.scrollView.ResetPosition();
        this.scrollBar.value = 0f;
    }
}
