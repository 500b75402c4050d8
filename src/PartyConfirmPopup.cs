/*
 * Popup that summarises a party before confirmation. Each character and accessory slot takes the
 * drop target with the same index from the drag sources. Filled slots show an icon that opens a
 * detail scene on click, and their power is summed into powerLabel. The title shows the party
 * name, or a numbered fallback built from pid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyConfirmPopup : UIPopup
{
	[SerializeField]
	public UILabel		titleLabel	= null;
	[SerializeField]
	public UILabel		powerLabel	= null;
	[SerializeField]
	public GameObject	okButtonObj	= null;
	[SerializeField]
	public List<CharacterIconBase> icons = new List<CharacterIconBase>();
	[SerializeField]
	public List<AccessoryIconBase> asscs = new List<AccessoryIconBase>();

	/// <summary>
	/// With error set to true, any call to the single-callback Show fails to compile, so callers
	/// must use the detailed overload.
	/// </summary>
	[Obsolete("cannot use this function.", true)]
	public override void Show(UIPopup.Callback callback)
	{
	}

	public virtual void Show(int pid, PartyDragCharacter charIcon, CharacterIconAsset charAsset, PartyDragAccessory accsIcon, AccessoryIconAsset accsAsset, UIPopup.Callback callback, string partyName)
	{
		base.Show(callback);

		// The power sum is a long, and both characters and accessories add to it.
		long totalPower = 0;
		int i = 0;
		// Slot i reads drop target i; a missing target or one without iconData hides that slot.
		for(i=0; i<this.icons.Count; i++)
		{
			PartyDropCharacter icon = charIcon.GetTarget<PartyDropCharacter>(i);
			
			if(icon != null && icon.iconData!=null)
			{
				this.icons[i].gameObject.SetActive(true);
				this.icons[i].onClickCallback = OnClickIcon;
				this.icons[i].Init( icon.iconData, charAsset, null );
				totalPower += Commons.Util.GetPower( icon.iconData );
			}
			else
			{
				this.icons[i].gameObject.SetActive(false);
			}
		}
		for(i=0; i<this.asscs.Count; i++)
		{
			PartyDropAccessory icon = accsIcon.GetTarget<PartyDropAccessory>(i);
			if(icon != null && icon.iconData!=null)
			{
				this.asscs[i].gameObject.SetActive(true);
				this.asscs[i].onClickCallback = OnClickAccs;
				this.asscs[i].Init( icon.iconData, accsAsset, null );
				totalPower += Commons.Util.GetPower( icon.iconData );
			}
			else
			{
				this.asscs[i].gameObject.SetActive(false);
			}
		}
		// A null or empty partyName falls back to the numbered party format with pid.
		string partyNameString = string.IsNullOrEmpty(partyName) ? Localization.Format("BTL_PARTY_NO_FORMAT", pid) : partyName;
		this.titleLabel.text = Localization.Format("PARTY_CONFIRMATION_FORMAT", partyNameString);
		this.powerLabel.text = totalPower.ToString();
	}

	/// <summary>
	/// The detail scene opens with no parent and is keyed by the clicked icon's mid and cid.
	/// </summary>
	private void OnClickIcon( CharacterIconBase icon )
	{
		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		param.parent = null;
		param.mid = icon.data.mid;
		param.cid = icon.data.cid;
		SceneManager.instance.AddScene(SceneId.CharacterDetail, param);
	}

	private void OnClickAccs( AccessoryIconBase icon )
	{
		// Accessory detail is keyed only by eid.
		AcceDetail.BootParam param = new AcceDetail.BootParam();
		param.parent = null;
		param.eid = icon.data.eid;
		SceneManager.instance.AddScene(SceneId.AcceDetail, param);
	}
}
