/*
 * Builds and shows a colosseum record popup for one user. CreateRequest builds the record request
 * for the current event. AddAssets reads the response dictionary, fills the labels, the title
 * prefab and the record rows, and queues the leader's character icon on the shared loader. Show
 * must run after AddAssets, because it passes the icon data and asset built there to the character
 * icon. OnClickCancel hides the popup and tells the Colosseum passed to Show to close it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColosseumShinouRecord : ColosseumPopup
{
	/// <summary>
	/// Defines one record row: the response key to read, its title and unit, and whether the value
	/// is parsed as an integer with zero or less shown as "--".
	/// </summary>
	public class RecordInfo
	{
		public LocalizeText title;
		public LocalizeText unit;
		public bool numeric;
		public string key = string.Empty;
		public RecordInfo(string key, LocalizeText title, LocalizeText unit, bool numeric = false)
		{
			this.key = key;
			this.title = title;
			this.unit = unit;
			this.numeric = numeric;
		}
	}
	
	[SerializeField] private UIScrollView scrollView = null;
	[SerializeField] private CharacterIconBase charIcon = null;
	[SerializeField] private Commons.UserTitlePrefab titlePrefab = null;
	[SerializeField] private UILabel userRank = null;
	[SerializeField] private UILabel userName = null;
	[SerializeField] private UILabel winCount = null;
	[SerializeField] private List<ColosseumShinouRecordItem> items = new List<ColosseumShinouRecordItem>();
	[SerializeField] private UIGrid grid = null;
	
	private Colosseum parent = null;
	
	private CharacterIconAsset iconAsset = null;
	private CharacterIconBase.Data charaData = null;
	
	/// <summary>
	/// Rows match by index, so items[i] shows recInfo[i]. Reordering this list changes which slot
	/// shows which record. Slots past the end of this list are hidden.
	/// </summary>
	private List<RecordInfo> recInfo = new List<RecordInfo>()
	{
		new RecordInfo("evpoint", new LocalizeText("CLSM_RECORD_TOTAL_EP"), new LocalizeText("CLSM_RECORD_TOTAL_EP_UNIT"), true),
		new RecordInfo("evrank", new LocalizeText("CLSM_RECORD_RANK"), new LocalizeText("CMN_RANK_UNIT"), true),
		new RecordInfo("win_rate", new LocalizeText("CLSM_RECORD_WINRATE"), new LocalizeText("CMN_PERCENT_UNIT")),
		new RecordInfo("swins_max", new LocalizeText("CLSM_RECORD_MAX_STRAIGH"), new LocalizeText("BTL_STRAIGH_UNIT")),
		new RecordInfo("dmg_max", new LocalizeText("CLSM_RECORD_MAX_DAMAGE"), new LocalizeText("CMN_EMPTY")),
		new RecordInfo("battle_num", new LocalizeText("CLSM_RECORD_BATTLE_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("ultimate_wins", new LocalizeText("CLSM_RECORD_ULTIMATE_WIN_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("perfect_wins", new LocalizeText("CLSM_RECORD_PERFECT_WIN_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("three_wins", new LocalizeText("CLSM_RECORD_3WIN_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("two_wins", new LocalizeText("CLSM_RECORD_2WIN_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("one_wins", new LocalizeText("CLSM_RECORD_1WIN_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
		new RecordInfo("zero_wins", new LocalizeText("CLSM_RECORD_0WIN_COUNT"), new LocalizeText("CMN_TIMES_UNIT")),
	};

	public ProtocolService.DefaultService CreateRequest()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());
		service.url = "colosseum/record/";
		return service;
	}

	public void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		// The icon asset and icon data are created once and then reused. Later calls overwrite
		// only the fields whose keys are present in data.
		if(iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		if(charaData == null)
		{
			charaData = new CharacterIconBase.Data();
		}
		object obj;
		if(data.TryGetValue("leader", out obj))
		{
			IDictionary<string, object> leader = obj as IDictionary<string, object>;
			if(leader.TryGetValue("mid", out obj))
			{
				charaData.mid = long.Parse(obj.ToString());
				// The mid is queued so that the loader fetches the icon before Show initialises
				// charIcon.
				iconAsset.AddLoadMasterId(charaData.mid);
			}
			if(leader.TryGetValue("attr", out obj))
			{
				charaData.attr = int.Parse(obj.ToString());
			}
			if(leader.TryGetValue("rare", out obj))
			{
				charaData.rare = int.Parse(obj.ToString());
			}
			if(leader.TryGetValue("awake", out obj))
			{
				charaData.awake = int.Parse(obj.ToString());
			}
		}
		if(data.TryGetValue("user_name", out obj))
		{
			userName.text = obj.ToString();
		}
		// A missing title key leaves that title at 0.
		int t1 = 0;
		int t2 = 0;
		if(data.TryGetValue("title1", out obj))
		{
			t1 = int.Parse(obj.ToString());
		}
		if(data.TryGetValue("title2", out obj))
		{
			t2 = int.Parse(obj.ToString());
		}
		titlePrefab.Init(t1, t2);
		if(data.TryGetValue("rank", out obj))
		{
			userRank.text = obj.ToString();
		}
		if(data.TryGetValue("win", out obj))
		{
			winCount.text = obj.ToString();
		}
		for(int i = 0; i < items.Count; i++)
		{
			ColosseumShinouRecordItem item = items[i];
			// A row is shown only when it has a definition and its key is in the response;
			// otherwise it is hidden.
			if(i < recInfo.Count && data.TryGetValue(recInfo[i].key, out obj))
			{
				RecordInfo info = recInfo[i];
				item.gameObject.SetActive(true);
				if(info.numeric)
				{
					int value = int.Parse(obj.ToString());
					// For example, an evrank value of 0 gives "--" plus the rank unit, and 1520
					// gives "1520" plus the unit. int.Parse throws if the value is not an integer.
					item.SetItem(info.title.ToString(), string.Format("{0}{1}", (value <= 0) ? "--" : value.ToString(), info.unit));
				}
				else
				{
					// Non-numeric values are shown as sent, with the unit appended directly.
					item.SetItem(info.title.ToString(), obj.ToString() + info.unit);
				}
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		// Repositioning after rows are switched on or off keeps hidden rows from leaving gaps.
		grid.Reposition();
	}

	public void Show(Colosseum parent)
	{
		this.parent = parent;
		gameObject.SetActive(true);
		// charaData and iconAsset are null here unless AddAssets has already run.
		charIcon.Init(charaData, iconAsset);
		scrollView.ResetPosition();
	}

	public void OnClickCancel()
	{
		gameObject.SetActive(false);
		// parent is set only in Show, so this relies on Show having run first.
		parent.ClosePopup();
	}
}
