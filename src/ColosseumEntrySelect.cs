/*
 * Drives the colosseum screen where the player picks an opponent from a scrolling wheel, then
 * confirms the battle with a chosen party. AddAssets parses the server reply into selectData and a
 * copy of its users, and LoadAssets rebuilds the pooled wheel rows in InitContent, with
 * OnInitializeItem mapping each slot to a user. Update scales rows by their distance from the
 * centre, spins the gears and enables the button of the centred row. That button leads through
 * OnSelectUser and ShowConfirm to the confirm view, where OnClickStart and OnCloseConfirm hand the
 * chosen party and opponent to the parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColosseumEntrySelect : ColosseumEntryBase
{
	[SerializeField] private TweenPosition select;
	[SerializeField] private TweenPosition confirm;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UIGrid grid;
	/// <summary>
	/// Upper bound on pooled row objects; fewer are created when there are fewer users.
	/// </summary>
	[SerializeField] private int numCacheItem = 12;
	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private Commons.PartySelector partySelector;
	[SerializeField] private PartyEditSkillPanel skillPanel;
	
	[SerializeField] private ColosseumEntryVSUser enemyInfo;
	[SerializeField] private UILabel ticketNum;

	[SerializeField] private UIAnimation gearAnim;
	[SerializeField] private GameObject gear1;
	[SerializeField] private GameObject gear2;
	
	[SerializeField] private GameObject recommendButton;
	[SerializeField] private ColosseumBattleConfirm confirmPopup;

	[SerializeField] private GameObject selfPartyInfo;
	[SerializeField] private UILabel selfPartyName;
	[SerializeField] private UILabel selfPartyBpt;

	/// <summary>
	/// Created on the first AddAssets and reused by every row and by the enemy panel on later
	/// loads.
	/// </summary>
	CharacterIconAsset iconAsset;
	ColosseumData.SelectData selectData;
	ColosseumEntryVSUser selectedUser = null;

	UIPanel scrollPanel;
	UIWrapContentEx wrapContent;
	/// <summary>
	/// Own list of the users, so the recommend sort reorders this list and leaves selectData.users
	/// in server order.
	/// </summary>
	List<ColosseumData.User> battleUsers = new List<ColosseumData.User>();
	/// <summary>
	/// Last seen scroll view position; Update redoes the layout only on frames where the position
	/// differs from it.
	/// </summary>
	Vector3 scrollPosition;
	/// <summary>
	/// Row currently inside the centre window; only its action button is enabled.
	/// </summary>
	ColosseumEntryVSUser centerItem = null;
	UICenterOnChild centerPanel;

	float rotation = 0f;
	/// <summary>
	/// opened and closed make each gear animation play once per transition rather than on every
	/// frame of movement.
	/// </summary>
	bool opened = false;
	bool closed = false;
	Commons.PartySelector.Data psData = null;
	/// <summary>
	/// Set after the first recommend sort so later presses only rescroll; LoadAssets clears it.
	/// </summary>
	bool sorted = false;

	/// <summary>
	/// Time at which the recommend button appears after scrolling stops; 0 means no delay is
	/// pending.
	/// </summary>
	float stopTime = 0f;

	/// <summary>
	/// Kept from LoadAssets so ShowConfirm can pass it to the party selector.
	/// </summary>
	AssetBundleLoader loader;
	int useTotal;


	//--------------------------------------------------------------------

	private void Awake()
	{
		scrollPanel = scrollView.GetComponent<UIPanel>();
		wrapContent = grid.GetComponent<UIWrapContentEx>();
		centerPanel = grid.GetComponent<UICenterOnChild>();
		// Captured before the Update call below, so that call sees no movement and takes the idle
		// branch.
		scrollPosition = scrollView.transform.localPosition;

		partySelector.onTapCharSkills = this.OnTapCharSkills;
		partySelector.onTapAccessary = this.OnTapAccessory;
		partySelector.onTapCharacter = this.OnTapCharacter;

		skillPanel.onClose = this.OnCloseSkillPanel;

		// Runs one pass of the idle logic at once, which can start the recommend button delay.
		Update();
	}

	public override ProtocolService.DefaultService CreateRequest()
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "colosseum/entry/select/";
		request.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());
		return request;
	}

	public override void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		if (iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}

		select.gameObject.SetActive(true);
		// Each load returns to the opponent list with the confirm view hidden.
		confirm.gameObject.SetActive(false);

		selectData = new ColosseumData.SelectData(iconAsset, data);
		// psData is kept because ShowConfirm reloads the selector with it.
		psData = ColosseumData.PartySelectorData.Create(selectData.parties);
		partySelector.AddAssets(loader, psData, selectData.lastPartyIndex);

		// Cleared first so a reload replaces the users instead of appending to them.
		battleUsers.Clear();
		foreach (ColosseumData.User user in selectData.users)
			battleUsers.Add(user);

		{
			// The summary shows the party the server reports as last used; OnClickReturn later
			// shows the selector's current party instead.
			ColosseumData.Party lastParty = selectData.GetParty(selectData.lastPartyIndex);
			selfPartyName.text = lastParty.GetName();
			selfPartyBpt.text = Localization.Get("CMN_POWER") + " " + lastParty.bpt.ToString();
			selfPartyInfo.SetActive(true);
		}
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
		// sorted is reset so the recommend order is applied again to freshly loaded users.
		useTotal = 1;
		sorted = false;

		this.loader = loader;
		StartCoroutine(InitContent());
	}

	IEnumerator InitContent()
	{
		// 古いスクロールアイテムを削除
		NGUITools.DestroyChildren(grid.transform);

		// イベントハンドラを定義
		wrapContent.onInitializeItem = OnInitializeItem;
		wrapContent.minIndex = 0;
		wrapContent.maxIndex = 0;

		// スクロールアイテムを作成
		int initItemCount = System.Math.Min(battleUsers.Count, this.numCacheItem);
		for (int i = 0; i < initItemCount; i++)
		{
			// Creates at most numCacheItem rows; each row receives its user later through
			// OnInitializeItem.
			GameObject go = NGUITools.AddChild(grid.gameObject, itemPrefab);
			ColosseumEntryVSUser eu = go.GetComponent<ColosseumEntryVSUser>();
			// The row button selects the opponent and the icon tap opens that user's profile.
			eu.onClick = this.OnSelectUser;
			eu.onIconClick = this.OnIconClick;
		}

		// リセット＆残りのアイテムを割り当てて行く
		scrollView.ResetPosition();
		wrapContent.SortBasedOnScrollMovement();

		// 1フレ待たせないと選択状態を戻せない
		yield return null;

		// ユーザーをセンターに戻す
		if (battleUsers.Count > 0)
		{
			foreach (Transform trans in wrapContent.childrens)
			{
				// Finds the row holding the first user, the lowest-power one after a recommend
				// sort, and centres the wheel on it.
				if (trans.GetComponent<ColosseumEntryVSUser>().Data == battleUsers[0])
				{
					centerPanel.CenterOn(trans);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Maps a slot's realIndex to a user so indexes past either end wrap around the list. Both
	/// branches give (-realIndex) mod max, always in 0..max-1: with 5 users, realIndex 2 gives
	/// 5-2=3, realIndex 5 gives 10-5=5 and then 0, and realIndex -2 gives 2. Rows therefore run in
	/// reverse order from user 0.
	/// </summary>
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		int max = battleUsers.Count;
		// With no users, the row keeps whatever it showed before.
		if (max == 0)
		{
			return;
		}
		else
		{
			int plus;
			if (realIndex > 0)
			{
				plus = ((realIndex / max) + 1) * max - realIndex;
				plus %= max;
			}
			else
			{
				plus = (-realIndex) % max;
			}

			ColosseumEntryVSUser eu = obj.GetComponent<ColosseumEntryVSUser>();
			eu.Init(iconAsset, battleUsers[plus]);
		}
	}

	void Update()
	{
		// Layout work only runs on frames where the scroll view moved.
		if (scrollPosition != scrollView.transform.localPosition)
		{
			scrollPosition = scrollView.transform.localPosition;

			int itemSize = wrapContent.itemSize;
			// The centre window reaches 40 percent of an item size on each side; with itemSize
			// 100, a row within ±40 counts as centred.
			float half = itemSize * 0.8f / 2.0f;
			float base_;
			Vector4 region = scrollPanel.baseClipRegion;
			// base_ is half of the clip height plus two items; with a clip height of 400 and
			// itemSize 100 it is 300.
			base_ = (region.w + itemSize * 2) / 2.0f;
			Vector3 localPos = scrollPanel.transform.localPosition;
			// Scrolling by base_ turns the first gear by pi radians; the second gear turns twice
			// as fast in the opposite direction.
			rotation = (float)System.Math.PI * (localPos.y) / (base_);
			gear1.transform.localRotation = Quaternion.EulerAngles(0.0f, 0.0f, -rotation);
			gear2.transform.localRotation = Quaternion.EulerAngles(0.0f, 0.0f, rotation * 2.0f);

			foreach (Transform trans in wrapContent.childrens)
			{
				ColosseumEntryVSUser user = trans.GetComponent<ColosseumEntryVSUser>();
				if (user != null)
				{
					// Row offset from the visible centre, combining its grid position with the
					// panel's scroll offset.
					float pos = trans.localPosition.y + localPos.y;

					// Rows shrink from 1.0 at the centre to 0.6 at base_ or beyond. With base_ 300
					// and pos 150, deg is pi/4 and scale is about 0.6+0.4*0.707 = 0.88.
					float deg = (float)System.Math.PI / 2.0f * Mathf.Clamp(pos / base_, -1.0f, 1.0f);
					float scale = Mathf.Lerp(0.6f, 1.0f, Mathf.Cos(deg));
					user.container.transform.localScale = new Vector3(scale, scale, 1);

					if (pos < half && pos > -half)
					{
						// A new row entering the window takes over the enabled button from the
						// previous centre row and plays gear1.
						if (centerItem != user)
						{
							opened = true;
							closed = false;

							if (centerItem != null)
							{
								centerItem.enableButton = false;
							}
							centerItem = user;
							this.gearAnim.Play("gear1", true, false);
							centerItem.enableButton = true;
						}
						else
						{
							// Within ±5 the row counts as settled and gear2 plays once; moving
							// back out inside the window plays gear3 once.
							if (pos < 5 && pos > -5)
							{
								if (!closed)
								{
									opened = false;
									closed = true;
									this.gearAnim.Play("gear2", true, false);
									centerItem.enableButton = true;
								}
							}
							else
							{
								if (!opened)
								{
									opened = true;
									closed = false;
									this.gearAnim.Play("gear3", true, false);
								}
							}
						}
					}
				}
			}

		}
		else
		{
			// 人の表示などが終わったり遅延ボタンを出す
			if(recommendButton.activeSelf == false)
			{
				// Starts a 0.2 second delay on the first idle frame; the button appears once that
				// delay has passed.
				if(stopTime == 0f)
				{
					stopTime = Time.time + 0.2f;
				}
				if(Time.time > stopTime)
				{
					// Clears the timer so the next idle period starts a new delay.
					stopTime = 0f;
					recommendButton.SetActive(true);
				}
			}
		}
	}

	public void OnPressRecommend()
	{
		// Hidden on press; Update shows it again after the next idle delay.
		recommendButton.SetActive(false);
		if(!sorted)
		{
			// Orders users by ascending bpt, with ties broken by uid; only the first press after
			// each load sorts.
			battleUsers.Sort((a,b) => (a.bpt == b.bpt) ? System.Math.Sign(a.uid - b.uid) : a.bpt - b.bpt);
			sorted = true;
		}
		// Scrolls back by the current offset so InitContent starts from the origin.
		scrollView.MoveRelative(- this.scrollView.transform.localPosition);
		StartCoroutine(InitContent());
	}

	private void OnTapCharSkills(bool isDown, Commons.PartySelector.Data.Char data)
	{
		if (isDown)
		{
			// The panel is shown while the skill icon is held and hidden on release.
			this.skillPanel.Show(data.abilis, data.skills);
		}
		else
		{
			this.skillPanel.Hide();
		}
	}

	private void OnCloseSkillPanel()
	{
		// Clears the selector's skill selection when the panel closes.
		this.partySelector.ResetSkillsSelected();
	}

	public void OnIconClick(ColosseumEntryVSUser user)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, user.Data.uid.ToString());
	}

	public void OnSelectUser(ColosseumEntryVSUser user)
	{
		// Ignores further taps while an opponent is already being confirmed; OnClickReturn clears
		// selectedUser.
		if (selectedUser == null)
		{
			MonoSingleton<SoundManager>.instance.PlaySE("80");
			selectedUser = user;
			ShowConfirm();
		}
	}

	public void ShowConfirm()
	{
		this.selfPartyInfo.SetActive(false);

		this.enemyInfo.Init(this.iconAsset, this.selectedUser.Data);
		this.ticketNum.text = this.selectData.ticket.ToString();
		// Gradient styling marks ticket counts of 100 or more.
		this.ticketNum.applyGradient = (selectData.ticket >= 100);

		// The back button now returns to the opponent list through OnClickReturn.
		parent.SetReturnButtonHook(OnClickReturn);

		MonoSingleton<SceneManager>.instance.HideHeader(true);

		StartChangeView(this.select, this.confirm, true);

		// Reloads the party selector for the confirm view, using the stored loader and psData.
		this.partySelector.OnLoadAssets(loader, psData);
	}

	/// <summary>
	/// Switches views immediately by activating show and deactivating hide.
	/// </summary>
	public void StartChangeView(TweenPosition hide, TweenPosition show, bool next)
	{
		show.gameObject.SetActive(true);
		hide.gameObject.SetActive(false);
		OnFinishedHide(hide);
	}

	public void OnFinishedHide(TweenPosition hide)
	{
		hide.gameObject.SetActive(false);
	}

	/// <summary>
	/// Undoes ShowConfirm: clears the selection mark and selectedUser, restores the header and back
	/// button, and shows the summary for the party now picked in the selector.
	/// </summary>
	public void OnClickReturn()
	{
		if (this.selectedUser != null)
		{
			this.selectedUser.ResetSelect();
			this.selectedUser = null;
		}

		MonoSingleton<SceneManager>.instance.ShowHeader(false);

		parent.SetReturnButtonHook(null);

		StartChangeView(this.confirm, this.select, false);

		ColosseumData.Party lastParty = selectData.GetParty(this.partySelector.CurrentIndex);
		selfPartyName.text = lastParty.GetName();
		selfPartyBpt.text = Localization.Get("CMN_POWER") + " " + lastParty.bpt.ToString();
		selfPartyInfo.SetActive(true);
	}
	
	public override string GetTicketMessage()
	{
		return selectData.message;
	}
	public override bool IsUseEnergy()
	{
		return selectData.energy_flg;
	}

	public void OnClickStart()
	{
		this.selfPartyInfo.SetActive(false);
		// Energy events pass the energy cost to the popup as an extra argument.
		if(selectData.energy_flg)
		{
			confirmPopup.Show(false, 1, selectData.energy, selectData.ticket, selectData.message, this.OnCloseConfirm);
		}
		else
		{
			confirmPopup.Show(false, 1, selectData.ticket, selectData.message, this.OnCloseConfirm);
		}
	}

	/// <summary>
	/// The popup reports its answer as an object whose text is "yes" on acceptance.
	/// </summary>
	private void OnCloseConfirm(System.Object obj)
	{
		if (obj.ToString() == "yes")
		{
			// Keeps the popup's useTotal, then starts the battle with the selector's party pid and
			// the chosen opponent's uid, type and mainpid.
			useTotal = confirmPopup.useTotal;
			parent.OnClickStartSelect(this.partySelector.GetCurrentPartyData().pid, this.selectedUser.Data.uid, this.selectedUser.Data.type, this.selectedUser.Data.mainpid, 0);
		}
		else
		{
			// Any other answer re-shows the party summary that OnClickStart hid.
			ColosseumData.Party lastParty = selectData.GetParty(this.partySelector.CurrentIndex);
			selfPartyName.text = lastParty.GetName();
			selfPartyBpt.text = Localization.Get("CMN_POWER") + " " + lastParty.bpt.ToString();
			selfPartyInfo.SetActive(true);
		}
	}

	public override ColosseumData.Party GetPartyData()
	{
		// Looks up the selector's party by pid in the server data; if none matches, the first
		// party is returned, which requires a non-empty list.
		int currentPid = this.partySelector.GetCurrentPartyData().pid;
		foreach (ColosseumData.Party party in this.selectData.parties)
		{
			if (party.pid == currentPid)
			{
				return party;
			}
		}

		return this.selectData.parties[0];
	}

	#region Accessory Detail

	private void OnTapAccessory(int mid, string eid, int pid, int pos)
	{
		// Only real accessory ids open the detail scene; an empty or "0" eid is ignored.
		if (!string.IsNullOrEmpty(eid) && eid != "0")
		{
			AcceDetail.BootParam param = new AcceDetail.BootParam();
			param.eid = eid;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, param);
		}
	}

	#endregion

	#region Character Detail

		private void OnTapCharacter(int mid, string cid)
	{
		// Characters follow the same rule: an empty or "0" cid opens nothing.
		if (!string.IsNullOrEmpty(cid) && cid != "0")
		{
			CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
			param.mid = mid;
			param.cid = cid;
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
		}
	}

	public void OnChangeCharacterAbility(System.Object obj)
	{
		// Payloads that are not a Detail are ignored.
		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;
		if (detail != null)
		{
			this.partySelector.ChangeCharacterAbility(detail);
		}
	}
	#endregion
}
