/*
 * Runs a two-step party editor. First the player drags characters from a paged, filtered and
 * sorted list into party slots. Done then switches to accessory mode, where each accessory slot
 * pairs with the character slot at the same index. Show marks the preselected items, queues their
 * icon assets and starts the loader. OnLoadAsset then restores the saved sort settings and builds
 * the list. The panelType field is shared state: every drag, tap, set and clear handler branches
 * on it to act on either the character side or the accessory side. Confirming the popup with "ok"
 * hands each slot's data to onSelectCharacters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PartyEditCharSelect : PopupParentInterface
{
	/// <summary>
	/// Receives one entry per character slot and one per accessory slot, in slot order; entries for
	/// empty slots are null.
	/// </summary>
	public delegate void OnSelectCharactersCallback(List<CharacterIcon.Data> chars, List<AcceEquipData.Accessory> accs);
	public delegate void OnCallback();

	public OnSelectCharactersCallback onSelectCharacters;

	public OnCallback onClose;

	public OnCallback onFinishedShow;

	public OnCallback onSelect;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UILabel sortButtonLabel;

	[SerializeField]
	private Commons.LongTap doneButton;

	[SerializeField]
	private Commons.LongTap rcmdButton;

	[SerializeField]
	private Commons.LongTap loadButton;

	[SerializeField]
	private UIGrid buttonGrid;

	[SerializeField]
	private AttrFilterSwitch filterSwitch;

	[SerializeField]
	private UILabel numLabel;

	[SerializeField]
	private PartyDragCharacter charIcon;

	[SerializeField]
	private PartyDragAccessory accsIcon;

	[SerializeField]
	private GameObject charDropPanel;

	[SerializeField]
	private GameObject accsDropPanel;

	[SerializeField]
	private IconDragPanelContainer dragPanel;

	[SerializeField]
	private GameObject charPanelPrefab;

	[SerializeField]
	private GameObject accsPanelPrefab;

	[SerializeField]
	private UILabel pageLabel;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private Commons.LongTap prevButton;

	[SerializeField]
	private Commons.LongTap nextButton;

	[SerializeField]
	private PartyPagerPopup pagerPopup;

	[SerializeField]
	private PartyConfirmPopup confirmPopup;

	[SerializeField]
	private UIPopup errorPopup;

	[SerializeField]
	private UILabel errorMsg;

	[SerializeField]
	private List<UITweener> btnTweens = new List<UITweener>();

	[SerializeField]
	private List<PartyCharaInfo> selectIcons = new List<PartyCharaInfo>();

	[SerializeField]
	private List<UIToggle> toggles = new List<UIToggle>();

	/// <summary>
	/// Written as the party value of every item placed in a slot, and used for the default title.
	/// </summary>
	private int partyID = 1;

	/// <summary>
	/// Used only as the denominator of the list count label, e.g. 42 items and 999 gives "42/999".
	/// </summary>
	private int maxCard = 999;

	private int maxAccs = 999;

	/// <summary>
	/// Items currently listed in the drag panel, indexed by OnPanelInitialize and rebuilt by
	/// UpdateList. It holds accessories in accessory mode and characters otherwise.
	/// </summary>
	private List<object> itemData = new List<object>(); 
	private TYPE panelType;

	private SortMenu.Result charSortStatus;

	private SortMenu.Result accsSortStatus;

	/// <summary>
	/// Filter status string at the last UpdateList. OnChangeFilter compares against it so that an
	/// unchanged filter does not rebuild the list.
	/// </summary>
	private string lastFilterString;

	private CharacterIconAsset charAsset;

	private AccessoryIconAsset accsAsset;

	private List<PartyData.ListChar> charList;

	private List<AcceEquipData.Accessory> accsList;

	private string partyName;

	/// <summary>
	/// Each key is prefixed with the parent scene id, so every scene keeps its own sort choice in
	/// PlayerPrefs. The parent lookup runs on each access.
	/// </summary>
	private string charSortKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":CharacterSort"; } }

	private string charOrderKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":CharacterOrder"; } }

	private string accsSortKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":AccessorySort"; } }

	private string accsOrderKey { get { return GetComponentInParent<SceneRoot>().sceneId + ":AccessoryOrder"; } }

	/// <summary>
	/// Sort state of whichever list the current mode shows.
	/// </summary>
	private SortMenu.Result sortStatus { get { return panelType == TYPE.ACCS ? accsSortStatus : charSortStatus; } }

	public GameObject okButtonObj { get { return doneButton.gameObject; } }

	public GameObject confirmOkButtonObj { get { return confirmPopup.okButtonObj; } }

	private bool isNoCheck = false;

	/// <summary>
	/// When set, the load button is shown and OnClickLoad is active; when null, OnClickLoad returns
	/// at once.
	/// </summary>
	private PartyEditLoader partyLoader = null;

	public PartyDragCharacter GetDragCharacter()
	{
		return charIcon;
	}

	public PartyDragAccessory GetDragAccessory()
	{
		return accsIcon;
	}

	public void SetPartyName(string name)
	{
		partyName = name;
	}

	public void SetNoCheckMode()
	{
		isNoCheck = true;
	}

	/// <summary>
	/// Both drag icons share the same handlers; each handler decides from panelType whether it acts
	/// on characters or accessories.
	/// </summary>
	private void Awake()
	{
		charIcon.onSet = OnSetIcon;
		charIcon.onClear = OnClearIcon;
		charIcon.onTap = OnTapIcon;
		charIcon.onLongTap = OnDragIcon;
		accsIcon.onSet = OnSetIcon;
		accsIcon.onClear = OnClearIcon;
		accsIcon.onTap = OnTapIcon;
		accsIcon.onLongTap = OnDragIcon;
		dragPanel.onInit = OnPanelInitialize;
		dragPanel.onDrag = OnPanelDragIcon;
		dragPanel.onPage = OnPanelChangePage;
	}

	/// <summary>
	/// In accessory mode the toggles are switched off and their buttons disabled; in character mode
	/// they are switched off but stay usable. instantTween is held true while the value changes so
	/// the toggle snaps instead of animating.
	/// </summary>
	private void InitPanels()
	{
		if(panelType == TYPE.ACCS)
		{
			charDropPanel.SetActive(false);

			accsDropPanel.SetActive(true);

			foreach(UIToggle t in toggles)
			{
				t.instantTween = true;

				t.value = false;

				t.GetComponent<UIButton>().isEnabled = false;

				t.instantTween = false;
			}
		}
		else
		{
			charDropPanel.SetActive(true);

			accsDropPanel.SetActive(false);

			foreach(UIToggle t in toggles)
			{
				t.instantTween = true;

				t.value = false;

				t.GetComponent<UIButton>().isEnabled = true;

				t.instantTween = false;
			}
		}
	}

	/// <summary>
	/// Items arrive with a 1-based select slot. An item with select 3 goes to slot index 2, gets
	/// party = partyID, and its select is reset to 0. Items with select 0 are released with party
	/// 0.
	/// </summary>
	public void Show(int pid, List<PartyData.ListChar> chars, List<AcceEquipData.Accessory> accs, int max_card, int max_accs, PartyEditLoader ptLoader=null)
	{
		this.charList = chars;

		this.accsList = accs;

		this.maxCard = max_card;

		this.maxAccs = max_accs;

		this.partyID = pid;
		this.partyLoader = ptLoader;

		panelType = TYPE.CHARA;
		// With a loader there are three buttons 170 wide in 180-wide cells; without one, the load
		// button is hidden and the other two widen to 240 in 280-wide cells.
		if (this.partyLoader != null) {
			doneButton.gameObject.SetActive (true);
			rcmdButton.gameObject.SetActive (true);
			loadButton.gameObject.SetActive (true);
			doneButton.GetComponent<UIWidget> ().width = 170;
			rcmdButton.GetComponent<UIWidget> ().width = 170;
			loadButton.GetComponent<UIWidget> ().width = 170;
			buttonGrid.cellWidth = 180;
		} else {
			doneButton.gameObject.SetActive (true);
			rcmdButton.gameObject.SetActive (true);
			loadButton.gameObject.SetActive (false);
			doneButton.GetComponent<UIWidget> ().width = 240;
			rcmdButton.GetComponent<UIWidget> ().width = 240;
			buttonGrid.cellWidth = 280;
		}

		InitPanels();

		titleLabel.text = string.IsNullOrEmpty(partyName) ? Localization.Format("BTL_PARTY_NO_FORMAT", partyID) : partyName;
		
		filterSwitch.onChange = OnChangeFilter;

		if(charAsset == null)
		{
			charAsset = new CharacterIconAsset(loader);
		}

		if(accsAsset == null)
		{
			accsAsset = new AccessoryIconAsset(loader);
		}

		charIcon.SetAsset(charAsset);

		accsIcon.SetAsset(accsAsset);

		charIcon.Reset();

		accsIcon.Reset();

		// The loader is cleared before the master ids of both lists are queued, so only this
		// Show's assets load.
		loader.Clear();

		foreach(PartyData.ListChar c in charList)
		{
			if(c.select > 0)
			{
				// GetTarget may return null when select exceeds the slot count; the item is still
				// marked as in the party but is placed nowhere.
				PartyDropCharacter icon = charIcon.GetTarget<PartyDropCharacter>(c.select - 1);

				c.select = 0;

				c.party = partyID;

				c.UpdateState();

				c.disable = false;

				if(icon != null)
				{
					icon.iconData = c;
				}
			}
			else
			{
				c.party = 0;

				c.UpdateState();

				c.disable = false;
			}

			charAsset.AddLoadMasterId(c.mid);
		}

		foreach(AcceEquipData.Accessory a in accsList)
		{
			if(a.select > 0)
			{
				PartyDropAccessory icon = accsIcon.GetTarget<PartyDropAccessory>(a.select - 1);

				a.select = 0;

				a.party = partyID;

				a.UpdateState();

				a.disable = false;

				if(icon != null)
				{
					icon.iconData = a;
				}
			}
			else
			{
				a.party = 0;

				a.UpdateState();

				a.disable = false;
			}

			accsAsset.AddLoadMasterId(a.mid);
		}

		// The connection indicator stays up until OnLoadAsset hides it.
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

		loader.Load(true);
	}

	/// <summary>
	/// LoadSortParam must run before InitContents, because InitContents passes sortStatus to
	/// OnSelectedSort, which sorts and builds the list.
	/// </summary>
	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		gameObject.SetActive(true);

		buttonGrid.Reposition();

		LoadSortParam();

		InitContents();

		if(onFinishedShow != null)
		{
			onFinishedShow();
		}
	}

	/// <summary>
	/// Rebuilds the panel for the current mode. In accessory mode UpdateAccessoryState runs first,
	/// so accessory slots without a character are disabled before they are redrawn.
	/// </summary>
	private void InitContents()
	{
		InitPanels();

		dragPanel.Clear();

		if(panelType == TYPE.ACCS)
		{
			dragPanel.Setup(accsPanelPrefab);

			UpdateAccessoryState();

			accsIcon.Redraw();

			UpdateCharaParams();
		}
		else
		{
			dragPanel.Setup(charPanelPrefab);

			charIcon.Redraw();
		}

		// Done is enabled only while at least one character slot is filled.
		doneButton.isEnabled = charIcon.Count > 0;

		// Besides sorting and rebuilding the list, OnSelectedSort also removes the SortMenu scene.
		OnSelectedSort(sortStatus);
	}

	/// <summary>
	/// Summary icon i shows character slot i together with accessory slot i; a missing slot target
	/// yields null for that half.
	/// </summary>
	private void UpdateCharaParams()
	{
		for(int i = 0; i < selectIcons.Count; i++)
		{
			CharacterIcon.Data chara = null;

			AcceEquipData.Accessory accs = null;

			PartyDropCharacter dchar = charIcon.GetTarget<PartyDropCharacter>(i);

			if(dchar != null)
			{
				chara = dchar.iconData;
			}

			PartyDropAccessory dacce = accsIcon.GetTarget<PartyDropAccessory>(i);

			if(dacce != null)
			{
				accs = dacce.iconData;
			}

			selectIcons[i].Init(chara, charAsset, accs);
		}
	}
		
	/// <summary>
	/// Chooses the direction from the GameObject name; any name other than "prev" or "next" is
	/// ignored.
	/// </summary>
	public void OnPressArrow(GameObject go)
	{
		if(go.name == "prev")
		{
			dragPanel.Prev();
		}
		else if(go.name == "next")
		{
			dragPanel.Next();
		}
	}

	/// <summary>
	/// currentPage is 0-based. With currentPage 0 and maxPage 3 the label reads "1/3", prev is
	/// hidden and next is shown.
	/// </summary>
	private void OnPanelChangePage()
	{
		pageLabel.text = string.Format("{0}/{1}", dragPanel.currentPage + 1, dragPanel.maxPage);

		prevButton.gameObject.SetActive(dragPanel.currentPage > 0);

		nextButton.gameObject.SetActive(dragPanel.currentPage + 1 < dragPanel.maxPage);

		if(panelType == TYPE.ACCS)
		{
			accsIcon.Redraw();
		}
		else
		{
			charIcon.Redraw();
		}

		// Button tweens restart from the beginning on every page change.
		foreach(UITweener u in btnTweens)
		{
			u.ResetToBeginning();

			u.PlayForward();
		}
	}

	/// <summary>
	/// Releases the slot's item (party 0) and marks it dirty so the list redraws its state. In
	/// accessory mode the summary icons are refreshed as well.
	/// </summary>
	public void OnClearIcon(PartyDropIcon item)
	{
		if(panelType == TYPE.ACCS)
		{
			PartyDropAccessory a = item.GetComponent<PartyDropAccessory>();

			if(a != null)
			{
				a.iconData.party = 0;

				a.iconData.UpdateState();

				a.iconData.disable = false;

				a.iconData.dirty = true;
			}

			accsIcon.Redraw();

			UpdateCharaParams();
		}
		else
		{
			PartyDropCharacter c = item.GetComponent<PartyDropCharacter>();
         if (c != null) {
            c.iconData.party = 0;
            c.iconData.UpdateState();
            c.iconData.disable = false;
            c.iconData.dirty = true;
         }
         charIcon.Redraw();
      }

      dragPanel.Redraw();

		doneButton.isEnabled = charIcon.Count > 0;
	}

	/// <summary>
	/// Joins the dropped item to the party, then clears any other slot holding the same cid or eid.
	/// This keeps each character or accessory in at most one slot.
	/// </summary>
	public void OnSetIcon(PartyDropIcon item)
	{
		if(panelType == TYPE.ACCS)
		{
			PartyDropAccessory a = item.GetComponent<PartyDropAccessory>();

			if(a != null)
			{
				a.iconData.party = partyID;

				a.iconData.UpdateState();

				a.iconData.disable = false;

				a.iconData.dirty = true;

				foreach(PartyDropAccessory ac in accsIcon.dropTarget)
				{
					if(ac != a && ac.iconData != null && ac.iconData.eid == a.iconData.eid)
					{
						ac.Clear();
					}
				}
			}

			accsIcon.Redraw();

			UpdateCharaParams();
		}
		else
		{
			PartyDropCharacter c = item.GetComponent<PartyDropCharacter>();

			if(c != null)
			{
				c.iconData.party = partyID;

				c.iconData.UpdateState();

				c.iconData.disable = false;

				c.iconData.dirty = true;

				foreach(PartyDropCharacter ch in charIcon.dropTarget)
				{
					if(ch != c && ch.iconData != null && ch.iconData.cid == c.iconData.cid)
					{
						ch.Clear();
					}
				}
			}

			charIcon.Redraw();
		}

        dragPanel.Redraw();

		doneButton.isEnabled = charIcon.Count > 0;

		// onSelect fires after every placement, in either mode.
		if (onSelect != null) {
			onSelect ();
		}
	}

	/// <summary>
	/// Accessory slot i is enabled only while character slot i holds a character. Otherwise its
	/// accessory is released and the slot disabled; the slot's data itself is not cleared here.
	/// </summary>
	private void UpdateAccessoryState()
	{
		for(int i = 0; i < accsIcon.dropTarget.Count; i++)
		{
			PartyDropCharacter c = charIcon.GetTarget<PartyDropCharacter>(i);

			PartyDropIcon a = accsIcon.dropTarget[i];

			if(c != null && c.iconData != null)
			{
				a.isEnable = true;
			}
			else
			{
				PartyDropAccessory d = a.GetComponent<PartyDropAccessory>();

				if(d != null && d.iconData != null)
				{
					d.iconData.party = 0;

					d.iconData.UpdateState();

					d.iconData.disable = false;

					d.iconData.dirty = true;
				}

				a.isEnable = false;
			}
		}
	}

	/// <summary>
	/// Opens the detail scene for the tapped slot's item.
	/// </summary>
	public void OnTapIcon(PartyDropIcon item)
	{
		if(panelType == TYPE.ACCS)
		{
			PartyDropAccessory a = item.GetComponent<PartyDropAccessory>();

			if(a != null)
			{
				ShowAccessoryDetail(a.iconData.eid);
			}
		}
		else
		{
			PartyDropCharacter c = item.GetComponent<PartyDropCharacter>();

			if(c != null)
			{
				ShowCharacterDetail(c.iconData.mid, c.iconData.cid);
			}
		}
	}

	public void OnPanelCharaSelect(CharacterIcon icon)
	{
		ShowCharacterDetail(icon.data.mid, icon.data.cid);
	}

	public void OnPanelAccessorySelect(AccessoryIcon icon)
	{
		ShowAccessoryDetail(icon.data.eid);
	}

	/// <summary>
	/// Does nothing during the tutorial. Otherwise it opens the character detail scene with this
	/// popup as its parent.
	/// </summary>
	public void ShowCharacterDetail(long mid, string cid)
	{
		if(MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			return;
		}
		
		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		
		param.parent = this;
		
		param.mid = mid;
		
		param.cid = cid;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}

	public void ShowAccessoryDetail(string eid)
	{
		if(MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			return;
		}
		
		AcceDetail.BootParam param = new AcceDetail.BootParam();
		
		param.parent = this;

		param.eid = eid;
		
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
	}

	/// <summary>
	/// A long tap on a filled slot lifts its item into the drag icon, then releases the item and
	/// empties the slot. The item returns only if it is dropped onto a slot again.
	/// </summary>
	public void OnDragIcon(PartyDropIcon item)
	{
		if(panelType == TYPE.ACCS)
		{
			PartyDropAccessory d = item.GetComponent<PartyDropAccessory>();

			if(d != null)
			{
				// Adds the offset between the slot and the touch point so the dragged icon stays
				// where it was grabbed instead of jumping to the finger.
				Vector3 tp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition) + (d.transform.position - d.TouchPos);

				accsIcon.iconData = d.iconData;

				accsIcon.Init(tp, d.Touch, d, false);
				
				OnClearIcon(d);
				
				d.Clear();

				UpdateCharaParams();
			}
		}
		else
		{
			PartyDropCharacter i = item.GetComponent<PartyDropCharacter>();

			if(i != null) {
            Vector3 tp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition) + (i.transform.position - i.TouchPos);

            charIcon.iconData = i.iconData;

            charIcon.Init(tp, i.Touch, i,false);

            OnClearIcon(i);

            i.Clear();
         }
      }

		doneButton.isEnabled = charIcon.Count > 0;
	}

	/// <summary>
	/// Starts a drag from the list, so no source slot is passed. OnPress(false) ends the list
	/// button's pressed state once the drag icon takes over.
	/// </summary>
	public void OnPanelDragIcon(IconInterface item)
	{
		if(panelType == TYPE.ACCS)
		{
			AccessoryIcon d = item.GetComponent<AccessoryIcon>();

			if(d != null) {
            AccessoryIconBase icon = d.GetIconBase();
            Vector3 tp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition) + (icon.transform.position - d.TouchPos);

            accsIcon.iconData = d.data;

            accsIcon.Init(tp, d.Touch, null,true);

            d.iconButton.OnPress(false);
         }
      }
      else
      {
			CharacterIcon i = item.GetComponent<CharacterIcon>();

         if (i != null)
         {
            CharacterIconBase icon = i.GetIconBase();
            Vector3 tp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition) + (icon.transform.position - i.TouchPos);

            charIcon.iconData = i.data;

            charIcon.Init(tp, i.Touch, null,true);

            i.iconButton.OnPress(false);
         }
      }
   }

	/// <summary>
	/// In accessory mode the cid argument is matched against eid, and only among the listed items
	/// in itemData. In character mode it is matched against the whole charList. Only the first
	/// match is updated.
	/// </summary>
	public override void OnChangeLockState(string cid, bool lockState)
	{
		if(panelType == TYPE.ACCS)
		{
			List<AcceEquipData.Accessory> list = itemData.Cast<AcceEquipData.Accessory>().ToList();

			foreach(AcceEquipData.Accessory a in list)
			{
				if(a.eid == cid)
				{
					a.flock = lockState ? 1 : 0;

					a.dirty = true;

					break;
				}
			}
		}
		else
		{
			foreach(PartyData.ListChar c in charList)
			{
				if(c.cid == cid)
				{
					c.flock = lockState ? 1 : 0;

					c.dirty = true;

					break;
				}
			}
		}
        dragPanel.Redraw();
        if (panelType == TYPE.ACCS) {
           accsIcon.Redraw();
        } else {
           charIcon.Redraw();
        }

    }

    /// <summary>
    /// Disabled characters cannot be multi-selected; all others can.
    /// </summary>
    public bool IsMultiSelect(CharacterIcon icon)
	{
		if(icon.data.disable)
		{
			return false;
		}

		return true;
	}

	public void OnPressPager()
	{
		pagerPopup.Show(dragPanel.maxPage, OnPagerClosed);
	}

	/// <summary>
	/// The pager returns the page as an object whose string is parsed. A page of 0 or less leaves
	/// the panel where it is, and a non-numeric string makes int.Parse throw.
	/// </summary>
	private void OnPagerClosed(object obj)
	{
		int page = int.Parse(obj.ToString());

		if(page > 0)
		{
			dragPanel.SetPage(page);
		}
	}

	public void Hide()
	{
		dragPanel.Clear();

		this.gameObject.SetActive(false);

		if(onClose != null)
		{
			onClose();
		}
	}

	/// <summary>
	/// In accessory mode Cancel steps back to character mode and keeps the slots filled; only in
	/// character mode does it close.
	/// </summary>
	public void OnClickCancel()
	{
		if(panelType == TYPE.CHARA)
		{
			Hide();
		}
		else
		{
			panelType = TYPE.CHARA;

			InitContents();
		}
	}

	/// <summary>
	/// Requests the saved parties from the server; the response goes to OnReceiveParty, which hides
	/// the indicator shown here.
	/// </summary>
	public void OnClickLoad()
	{
		if (this.partyLoader == null)
			return;

		var service = new ProtocolService.DefaultService();

		service.url = "party/load/";

		service.onRecieveResponse += OnReceiveParty;

		service.isLoading = false;

		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

	}

	private void OnReceiveParty(ProtocolService.ProtocolServiceBase service) {

		MonoSingleton<SceneManager>.instance.HideLoading();

		this.partyLoader.Show(service.responseObject.param, OnCloseLoad);
	}

	/// <summary>
	/// An empty cid or "0" stands for an empty slot and returns null, as does a cid not found in
	/// charList.
	/// </summary>
	private PartyData.ListChar FindChar(string cid) {
		if (string.IsNullOrEmpty (cid) || cid == "0")
			return null;

		foreach(PartyData.ListChar c in charList)
		{
			if(c.cid == cid)
			{
				return c;
			}
		}
		return null;
	}

	private AcceEquipData.Accessory FindAccs(string eid) {
		if (string.IsNullOrEmpty (eid) || eid == "0")
			return null;
		
		foreach (AcceEquipData.Accessory a in accsList) {
			if (a.eid == eid) {
				return a;
			}
		}
		return null;
	}

	/// <summary>
	/// Needs a non-empty string result and loaded party data. Every character is released, then
	/// slot i takes party.chars[i] if it is found in charList. After the rebuild in character mode,
	/// accessory slot i takes that entry's acceEId only when character slot i was filled. For
	/// example, if the second cid is missing, both slot 1 and its accessory stay empty.
	/// </summary>
	private void OnCloseLoad(object obj)
	{
		string result = obj as string;
		if(string.IsNullOrEmpty(result) || this.partyLoader.partyData == null) return;

		Commons.PartySelector.Data.Party party = this.partyLoader.partyData;
		// Clearing the filter means the loaded party's characters are not hidden by an earlier
		// attribute filter.
		lastFilterString = null;

		filterSwitch.Clear();

		foreach(PartyData.ListChar c in charList)
		{
			c.party = 0;
			c.UpdateState();
			c.disable = false;
			c.dirty = true;
		}

		int charaNum = 0;
		for(int i = 0; i < charIcon.dropTarget.Count; i++)
		{
			PartyDropCharacter icon = charIcon.GetTarget<PartyDropCharacter>(i);

			icon.ResetTween();

			if (i < party.chars.Count) {
				PartyData.ListChar c = FindChar (party.chars [i].cid);
				if (c != null) {
					icon.iconData = c;
					icon.iconData.party = partyID;
					icon.iconData.UpdateState ();
					icon.iconData.disable = false;
					++charaNum;
				} else {
					icon.iconData = null;
				}
			} else {
				icon.iconData = null;
			}
		}

		panelType = TYPE.CHARA;
		InitContents ();
		charIcon.Redraw();

		foreach(AcceEquipData.Accessory a in accsList)
		{
			a.party = 0;
			a.UpdateState();
			a.disable = false;
			a.dirty = true;
		}

		for(int i = 0; i < accsIcon.dropTarget.Count; i++)
		{
			PartyDropAccessory icon = accsIcon.GetTarget<PartyDropAccessory>(i);
			icon.ResetTween();

			PartyDropCharacter chara = charIcon.GetTarget<PartyDropCharacter>(i);

			// charaNum > 0 means at least one saved character was found; with none, every
			// accessory slot is emptied.
			if (i < party.chars.Count && charaNum > 0 && chara.iconData != null) {
				AcceEquipData.Accessory a = FindAccs (party.chars [i].acceEId);
			
				if (a != null) {
					icon.iconData = a;
					icon.iconData.party = partyID;
					icon.iconData.UpdateState ();
					icon.iconData.disable = false;
				} else {
					icon.iconData = null;
				}
			} else {
				icon.iconData = null;
			}
		}

		accsIcon.Redraw();
		UpdateCharaParams();

		dragPanel.Redraw();

		doneButton.isEnabled = charIcon.Count > 0;
	}

	/// <summary>
	/// In character mode the first slot is the leader and must be filled before moving on to
	/// accessories; otherwise an error popup is shown. In accessory mode Done opens the confirm
	/// popup.
	/// </summary>
	public void OnClickDone()
	{
		if(panelType == TYPE.ACCS)
		{
			confirmPopup.Show(partyID, charIcon, charAsset, accsIcon, accsAsset, OnCinfirmClosed, partyName);

			if (onSelect != null) {
				onSelect ();
			}
		}
		else
		{
			if(charIcon.GetTarget(0).GetData() == null)
			{
				errorMsg.text = Localization.Get("PARTY_NO_EXISTS_LEADER");

				errorPopup.Show(null);
			}
			else
			{
				panelType = TYPE.ACCS;

				InitContents();

				if (onSelect != null) {
					onSelect ();
				}
			}
		}
	}

	/// <summary>
	/// Auto-fills the slots for the current mode, ranking by sortpt descending and, on ties, by id
	/// ascending. For example, entries (sortpt 50, id 7), (80, 9) and (80, 3) rank as id 3, id 9,
	/// id 7.
	/// </summary>
	public void OnClickRecommend()
	{
		List<int> list = filterSwitch.Current;
		if(panelType == TYPE.ACCS)
		{
			// Accessories come from the listed items, not from accsList. Slot i takes tmp[i] only
			// if it is enabled, so a disabled slot skips that ranked accessory rather than passing
			// it to the next slot.
			List<AcceEquipData.Accessory> tmp = itemData.Cast<AcceEquipData.Accessory>().ToList();

			foreach(AcceEquipData.Accessory a in tmp)
			{
				a.party = 0;

				a.UpdateState();

				a.disable = false;

				a.dirty = true;
			}

			tmp.Sort((AcceEquipData.Accessory a, AcceEquipData.Accessory b) => {
				return b.sortpt == a.sortpt ? System.Math.Sign(a.id - b.id) : b.sortpt - a.sortpt;
			});

			for(int i = 0; i < accsIcon.dropTarget.Count; i++)
			{
				PartyDropAccessory a = accsIcon.GetTarget<PartyDropAccessory>(i);

				a.ResetTween();

				if(i < tmp.Count && a.isEnable)
				{
					a.iconData = tmp[i];

					a.iconData.party = partyID;

					a.iconData.UpdateState();

					a.iconData.disable = false;
				}
				else
				{
					a.iconData = null;
				}
			}

			accsIcon.Redraw();

			UpdateCharaParams();
		}
		else
		{
			List<PartyData.ListChar> list2 = new List<PartyData.ListChar>();

			foreach(PartyData.ListChar c2 in charList)
			{
				c2.party = 0;
				c2.UpdateState();
				c2.disable = false;
				c2.dirty = true;

				// An empty attribute selection admits every character; otherwise only characters
				// whose attr is selected are considered.
				if(list.Count == 0 || list.IndexOf(c2.attr) >= 0)
				{
					list2.Add(c2);
				}
			}

			list2.Sort((PartyData.ListChar a, PartyData.ListChar b) => {
				return b.sortpt == a.sortpt ? System.Math.Sign(a.id - b.id) : b.sortpt - a.sortpt;
			});

			int j = 0;

			foreach (PartyData.ListChar c in list2)
			{
				PartyDropCharacter target = charIcon.GetTarget<PartyDropCharacter>(j);

				target.ResetTween();

				target.iconData = c;

				target.iconData.party = partyID;

				target.iconData.UpdateState();

				target.iconData.disable = false;

				// Stops once every slot is filled; the loop after this empties any slots left when
				// fewer characters qualify.
				if(++j >= charIcon.dropTarget.Count)
				{
					break;
				}
			}
				
			for(int k = j; k < charIcon.dropTarget.Count; k++)
			{
				PartyDropCharacter target2 = charIcon.GetTarget<PartyDropCharacter>(k);

				target2.ResetTween();

				target2.iconData = null;
			}

			charIcon.Redraw();
		}

        dragPanel.Redraw();

		doneButton.isEnabled = charIcon.Count > 0;
	}

	/// <summary>
	/// Acts only on "ok". Every slot's data is collected in order, nulls included, so the callback
	/// sees the slot layout.
	/// </summary>
	private void OnCinfirmClosed(object obj)
	{
		if(obj.ToString() == "ok")
		{
			List<CharacterIcon.Data> list = new List<CharacterIcon.Data>();
			List<AcceEquipData.Accessory> list2 = new List<AcceEquipData.Accessory>();

			foreach(PartyDropCharacter c in charIcon.dropTarget)
			{
				list.Add(c.iconData);
			}

			foreach(PartyDropAccessory a in accsIcon.dropTarget)
			{
				list2.Add(a.iconData);
			}

			if (onSelectCharacters != null && list.Count >= 1) {
				onSelectCharacters (list, list2);
			}
		}
	}

	/// <summary>
	/// A missing sort state falls back to RARE for the second-name text. Accessories are listed
	/// unfiltered. Characters are filtered by attribute, except those already in a slot, which
	/// always stay listed.
	/// </summary>
	private void UpdateList()
	{
		SortMenu.TYPE st = sortStatus == null ? SortMenu.TYPE.RARE : sortStatus.sortType;
		List<int> list = filterSwitch.Current;
		itemData.Clear();
		if(panelType == TYPE.ACCS)
		{
			foreach(AcceEquipData.Accessory a in accsList)
			{
				a.sortDispParam = a.getSecondName(st);
				itemData.Add(a);
			}

			accsIcon.Redraw();
		}
		else
		{
			foreach(PartyData.ListChar c in charList)
			{
				bool found = charIcon.Contains(c.cid);
				if(!found && list.Count != 0 && list.IndexOf(c.attr) < 0)
					continue;

				c.sortDispParam = c.getSecondName(st);
				itemData.Add(c);
			}

			charIcon.Redraw();
		}
		// The panel is sized to the new item count, and its icons are filled through
		// OnPanelInitialize.
		dragPanel.Init(itemData.Count);
		numLabel.text = string.Format("{0}/{1}", itemData.Count, maxCard);

		lastFilterString = filterSwitch.StringStatus;
	}

	/// <summary>
	/// Fills list icon index from itemData[index] for the current mode. The sort-dependent second
	/// name is set only when it is non-empty.
	/// </summary>
	public void OnPanelInitialize(int index, IconInterface item)
	{
		if(panelType == TYPE.ACCS)
		{
			AccessoryIcon icon = item.GetComponent<AccessoryIcon>();

			if(icon != null)
			{
				AccessoryIcon.Data d = itemData[index] as AccessoryIcon.Data;

				icon.onClickCallback = OnPanelAccessorySelect;

				icon.Init(d, accsAsset);

				if (d.sortDispParam != null && d.sortDispParam.Length > 0) {
					icon.SetSecondName (d.sortDispParam);
				}
			}
		}
		else
		{
			CharacterIcon icon = item.GetComponent<CharacterIcon>();

			if(icon != null)
			{
				CharacterIcon.Data d = itemData[index] as CharacterIcon.Data;

				icon.onClickCallback = OnPanelCharaSelect;

				icon.Init(d, charAsset);

				if (d.sortDispParam != null && d.sortDispParam.Length > 0) {
					icon.SetSecondName (d.sortDispParam);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null when the drag panel has no icon at that index.
	/// </summary>
	public CharacterIcon GetCharIcon(int index)
	{
		IconInterface inter = dragPanel.GetIcon(index);

		return inter == null ? null : inter.GetComponent<CharacterIcon>();
	}

	public AccessoryIcon GetAcceIcon(int index)
	{
		IconInterface inter = dragPanel.GetIcon(index);

		return inter == null ? null : inter.GetComponent<AccessoryIcon>();
	}

	/// <summary>
	/// Creates each sort state on first use, then reads the saved type and order, falling back to 1
	/// when no value is stored.
	/// </summary>
	public void LoadSortParam()
	{
		if(charSortStatus == null)
		{
			charSortStatus = new SortMenu.Result(SortMenu.MODE.CHAR);
		}

		if(accsSortStatus == null)
		{
			accsSortStatus = new SortMenu.Result(SortMenu.MODE.EQUIPMENT);
		}

		charSortStatus.sortType = (SortMenu.TYPE)(PlayerPrefs.GetInt(charSortKey, 1));

		charSortStatus.orderType = (SortMenu.ORDER_TYPE)(PlayerPrefs.GetInt(charOrderKey, 1));

		accsSortStatus.sortType = (SortMenu.TYPE)(PlayerPrefs.GetInt(accsSortKey, 1));

		accsSortStatus.orderType = (SortMenu.ORDER_TYPE)(PlayerPrefs.GetInt(accsOrderKey, 1));
	}

	public void SaveSortParam()
	{
		if(charSortStatus != null)
		{
			PlayerPrefs.SetInt(charSortKey, (int)charSortStatus.sortType);

			PlayerPrefs.SetInt(charOrderKey, (int)charSortStatus.orderType);
		}

		if(accsSortStatus != null)
		{
			PlayerPrefs.SetInt(accsSortKey, (int)accsSortStatus.sortType);

			PlayerPrefs.SetInt(accsOrderKey, (int)accsSortStatus.orderType);
		}
	}

	public void OnClickSortMenu()
	{
		SortMenu.BootParam param = new SortMenu.BootParam();

		param.onSelected = OnSelectedSort;

		param.initStatus = sortStatus;

		MonoSingleton<SceneManager>.instance.AddScene(SceneId.SortMenu, param);
	}

	public void OnChangeFilter()
	{
		if(lastFilterString != filterSwitch.StringStatus)
		{
			UpdateList();
		}
	}

	/// <summary>
	/// A sort type of NONE is replaced by RARE descending. The result sorts the list for the
	/// current mode, rebuilds it and is saved. The SortMenu scene is removed even when the result
	/// is null.
	/// </summary>
	public void OnSelectedSort(SortMenu.Result result)
	{
		if(result != null)
		{
			if(result.sortType == SortMenu.TYPE.NONE)
			{
				result.sortType = SortMenu.TYPE.RARE;
				result.orderType = SortMenu.ORDER_TYPE.DESC;
			}

			if(panelType == TYPE.ACCS)
			{
				accsList = AcceEquipData.AccessoryList.Sort(result, accsList);

				accsSortStatus = result;
			}
			else
			{
				charList = PartyData.CharList.Sort(result, charList);

				charSortStatus = result;
			}

			UpdateList();

			sortButtonLabel.text = SortMenu.Utility.getSortString(result);

			SaveSortParam();
		}
		
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.SortMenu);
	}

	/// <summary>
	/// The two steps of the editor: character placement, then accessory placement.
	/// </summary>
	private enum TYPE
	{
		CHARA,
		ACCS,
	}
}
