/*
 * Turns server response dictionaries into world, chapter, area and quest objects, and holds the
 * parameter objects that carry quest, area and chapter ids. Construction comes first: WorldData
 * builds ChapterSummary entries, Chapter builds Area objects, Area builds Quest objects, and
 * EventQuestData builds EventArea objects. SetMaster runs after that. It looks up the ids parsed
 * during construction in WorldMaster or ChapterMaster, which are read from JSON TextAssets, and
 * overwrites names, numbers and captions. Every key is optional, and a missing key leaves the
 * field at its default. Numbers are parsed from ToString(), so a value may arrive as a JSON number
 * or as a numeric string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using System.IO;
using System.Linq;

namespace QuestData
{
	/// <summary>
	/// One quest in an area. The constructor fills it from server data, and SetMaster later
	/// replaces name, number and caption with master text.
	/// </summary>
	public class Quest
	{
		public int questId;
		public STATUS status;
		public int questPt;
		public int battlePt;
		public int questNo;
		/// <summary>
		/// Text form of questNo. It is rewritten each time questNo is set, in the constructor and
		/// in SetMaster.
		/// </summary>
		public string numberName;
		public List<Stamp> stamp = new List<Stamp>();
		public string openingStory = string.Empty;
		public List<string> terms = new List<string>();
		public string name = string.Empty;
		public string caption;
		/// <summary>
		/// Defaults to 1, and neither method here assigns it.
		/// </summary>
		public int playGroundId = 1;
		public Campaign campaignData;
		public string consume_format;
		public bool isSpecial;
        public int necessaryItemMid;
        public string necessaryItemName = string.Empty;
        public int necessaryItemNum;
        public string necessaryItemIconURL = string.Empty;
        public string necessaryItemIllustURL = string.Empty;
		public bool isEnableUnlock;
		public string enableUnlockSentece = string.Empty;

		/// <summary>
		/// A non-numeric value under a numeric key makes int.Parse throw FormatException. Array
		/// keys are read with an "as object[]" cast, so a value that is not an array gives a null
		/// sequence, and foreach then throws.
		/// </summary>
		public Quest(Loaders loaders, IDictionary<string,object> data)
		{
			object val;
			if (data.TryGetValue("qid", out val)) {	questId = int.Parse(val.ToString()); }
			if (data.TryGetValue("qno", out val)) {	questNo = int.Parse(val.ToString()); numberName = questNo.ToString(); }
			if (data.TryGetValue("name", out val)) {name = val.ToString();}
			// The int is cast without a range check: 1 gives NEW, 3 gives CLEAR, and 9 gives an
			// unnamed STATUS value.
			if (data.TryGetValue("status", out val)) { status = (STATUS)int.Parse(val.ToString()); }
			if (data.TryGetValue("qpt", out val)) { questPt = int.Parse(val.ToString()); }
			if (data.TryGetValue("bpt", out val)) { battlePt = int.Parse(val.ToString()); }

			if (data.TryGetValue("stamp", out val)) {
				// Each element is passed to Stamp through an "as" cast, so an element that is not
				// a dictionary arrives there as null.
				foreach(object so in (val as object[])){ stamp.Add(new Stamp(so as IDictionary<string,object>));	}
			}

			if (data.TryGetValue("lock_info", out val)) {
				// Any element that is not a string is added as a null entry.
				foreach(object so in (val as object[])){ terms.Add(so as string);	}
			}
			if (data.TryGetValue("prestory", out val)){openingStory = val.ToString();}
			// Only the exact value 1 counts as special. A 2 gives false.
			if(data.TryGetValue("is_special", out val)){isSpecial = int.Parse(val.ToString()) == 1;}
			// The quest's own campaign. Area's constructor gives a quest a copy of the area bonus
			// only when this is still null.
			if(data.TryGetValue("campaign", out val)){
				campaignData = new Campaign(val as IDictionary<string,object>);
			}
			if(data.TryGetValue("consume_format", out val)){ consume_format = val.ToString(); }
			// val is reused for the inner lookups. That works because the outer value is no longer
			// needed once it has been cast to dict.
			if(data.TryGetValue("unlock_necessary_item_info", out val)){
                IDictionary<string,object> dict = val as IDictionary<string, object>;
                if (dict.TryGetValue("item_mid", out val)) { necessaryItemMid = int.Parse(val.ToString()); }
                if (dict.TryGetValue("item_name", out val)) { necessaryItemName = val.ToString(); }
                if (dict.TryGetValue("necessary_num", out val)) { necessaryItemNum = int.Parse(val.ToString()); }
                if (dict.TryGetValue("item_icon_url", out val)) { necessaryItemIconURL = val.ToString(); }
                if (dict.TryGetValue("item_illust_url", out val)) { necessaryItemIllustURL = val.ToString(); }
			}
			if(data.TryGetValue("is_enable_unlock", out val)){ isEnableUnlock = int.Parse(val.ToString()) == 1;}
			if(data.TryGetValue("enable_unlock_sentence", out val)){ enableUnlockSentece = val.ToString(); }
		}

		/// <summary>
		/// Only name, questNo, numberName and caption change. The chapterId argument is not read.
		/// </summary>
		public void SetMaster(ChapterMasterQuest master, int chapterId)
		{
			name = master.name;
			questNo = master.no;
			numberName = questNo.ToString();
			caption = master.capt;
		}

		/// <summary>
		/// LOCK and LOCKED are both 0, so either name matches a zero status. The rest count up from
		/// there: NEW=1, NONE=2, CLEAR=3, SP_DISABLE=4, SP_DISABLE_CLEAR=5.
		/// </summary>
		public enum STATUS
		{
			LOCK = 0,
			LOCKED = 0,
			NEW,
			NONE,
			CLEAR,
			SP_DISABLE,
			SP_DISABLE_CLEAR,
		};
	}

	/// <summary>
	/// Data for the event quest list. Areas become EventArea objects, support users and parties are
	/// parsed, and one area is picked as newest.
	/// </summary>
	public class EventQuestData
	{
		public string title;
		public List<EventArea> areas = new List<EventArea>();
		public EventArea newest;
		public List<SupportUser> users = new List<SupportUser>();
		public List<Party> parties = new List<Party>();
		public List<PartyBnData.PartyBattalion> battalions = new List<PartyBnData.PartyBattalion>();
		public int lastusepgid;
		public int lastusepid;
		public int unlock_item_num;
		public int unlock_minutes;

		public EventQuestData(Loaders loaders, ImageLoader imageLoader, IDictionary<string,object> data)
		{
			// Stays 0 when the response has no serverdate. The same value is handed to every
			// EventArea.
			long serverdate = 0;
			object val;
			if (data.TryGetValue("serverdate", out val)) { serverdate = long.Parse(val.ToString()); }
			if (data.TryGetValue("areas", out val)) {
				foreach(object jso in (val as object[])){
					EventArea area = new EventArea(loaders, jso as IDictionary<string,object>, serverdate);
					// A later area flagged isnew overwrites an earlier one, so newest ends up as
					// the last flagged area.
					if(area.isnew) { newest = area; }
					areas.Add(area);
				}
			}
			// With no flagged area, the last area is used. With no areas at all, newest stays
			// null; Chapter's constructor does not allow that case.
			if(newest == null && areas.Count > 0) { newest = areas[areas.Count-1]; }
		
			if (data.TryGetValue("users", out val)) {
				foreach(object jso in (val as object[])){ users.Add(new SupportUser(loaders, jso as IDictionary<string,object>)); }
			}
			
			if (data.TryGetValue("parties", out val)) {
				foreach(object party in (val as object[])){	parties.Add(new Party(loaders, party as IDictionary<string,object>));}
			}

			if (data.TryGetValue("battalions", out val)) {
				// Battalions are built with the base Loaders' loader and iconAsset.
				foreach(object data2 in val as object[]) { battalions.Add(new PartyBnData.PartyBattalion(loaders.loader, data2 as IDictionary<string, object>, loaders.iconAsset)); }
			}

			if (data.TryGetValue("lastusepid", out val)) { lastusepid = int.Parse(val.ToString());}
			if(data.TryGetValue("lastusepgid", out val)) { lastusepgid = int.Parse(val.ToString()); }
			if(data.TryGetValue("unlock_item_num", out val)) { unlock_item_num = int.Parse(val.ToString()); }
			if(data.TryGetValue("unlock_minutes", out val)) { unlock_minutes = int.Parse (val.ToString ()); }
		}

		/// <summary>
		/// For each area, loads "chapter{chapterId}.json" from data/master/quest and applies it. An
		/// area with chapterId 12, for example, reads "chapter12.json". The file is loaded again
		/// for every area, even when areas share a chapter. If LoadObject returns nothing that is a
		/// TextAsset, ChapterMaster receives null.
		/// </summary>
		public void SetMaster(AssetBundleLoader loader)
		{
			foreach(EventArea area in areas) {
				AssetBundleLoader asset = loader;
				string file = string.Format("chapter{0}.json", area.chapterId);
				TextAsset source = asset.LoadObject("data/master/quest", file) as TextAsset;
				area.SetMaster(new ChapterMaster(source));
			}
		}
	}

	/// <summary>
	/// pgid is kept as a string, unlike the integer ids elsewhere in this file.
	/// </summary>
	public class BattalionData
	{
		public string pgid;
		public string name;
		public List<Party> parties = new List<Party>();

		public BattalionData(Loaders loaders, IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("pgid", out val)) { pgid = val.ToString(); }
			if(data.TryGetValue("name", out val)) { name = val.ToString(); }
			if (data.TryGetValue("parties", out val)) {
				foreach(object data2 in (val as object[])){ parties.Add(new Party(loaders, data2 as IDictionary<string,object>)); }
			}
		}
	}

	/// <summary>
	/// A bonus attached to an area or quest, with an optional display format and colour.
	/// </summary>
	public class Campaign
	{
		public TYPE type;
		public string bannerUrl;
		public string announceUrl;
		public string format = string.Empty;

		public Campaign(IDictionary<string,object> data)
		{
			object val;
			// Cast without a check, so 7 gives QP_REDUCE. NONE (0) is the value Area's constructor
			// treats as "no bonus to pass on".
			if(data.TryGetValue("type", out val)){type = (TYPE)int.Parse(val.ToString());}
			if(data.TryGetValue("imgurl", out val)){bannerUrl = val.ToString();}
			if(data.TryGetValue("announce", out val)){announceUrl = val.ToString();}
			if(data.TryGetValue("format", out val)){ format = val.ToString(); }
			// colorcode is declared below the constructor. Field initializers run before the
			// constructor body, so the parsed value replaces string.Empty and is not overwritten
			// by it.
			if(data.TryGetValue("colorcode", out val)){ colorcode = val.ToString(); }
		}

		/// <summary>
		/// Field-by-field copy. Each quest that receives an area bonus gets its own instance, and
		/// later changes to one Campaign do not reach the others.
		/// </summary>
		public Campaign(Campaign origin)
		{
			type = origin.type;
			bannerUrl = origin.bannerUrl;
			announceUrl = origin.announceUrl;
			format = origin.format;
			colorcode = origin.colorcode;
		}

		public string colorcode = string.Empty;

		/// <summary>
		/// NONE=0 through QP_REDUCE=7, in the declared order.
		/// </summary>
		public enum TYPE
		{
			NONE = 0,
			EXP_UP,
			EXP_UP_HALF,
			GRAN_UP,
			GRAN_UP_HALF,
			DROP_UP,
			DROP_UP_HALF,
			QP_REDUCE,
		}
	}

	// イベントクエストエリア
	public class EventArea : Area
	{
		public string buttonUrl;
		public BannerData banner;
		public string webviewUrl;
		/// <summary>
		/// The response-wide server time passed in by EventQuestData. It is 0 when the response
		/// lacked it.
		/// </summary>
		public long serverdate;
		public long enddate;
		public long releasedate;
		public EventInfo eventInfo;
		public string announceUrl;
		public bool isLock;
		/// <summary>
		/// Left null unless isLock is true, so callers must test isLock or null before using it.
		/// </summary>
		public List<string> lockReasons;

		/// <summary>
		/// The base Area constructor runs first and parses the shared keys. Area does not set
		/// chapterId, so it is taken from "qcid" here.
		/// </summary>
		public EventArea(Loaders loaders, IDictionary<string, object> data, long serverdate) : base (loaders, data)
		{
			this.serverdate = serverdate;
			object val;
			if(data.TryGetValue("qcid", out val)) { chapterId = int.Parse(val.ToString());	}
			if(data.TryGetValue("bottunurl", out val)){buttonUrl = val.ToString();}
			// The casts here are to the concrete Dictionary type. Any other IDictionary
			// implementation reaches BannerData or EventInfo as null.
			if(data.TryGetValue("banner", out val)){banner = new BannerData(val as Dictionary<string,object>);}
			if(data.TryGetValue("webviewurl", out val)){webviewUrl = val.ToString();}
			if(data.TryGetValue("enddate", out val)){enddate = long.Parse(val.ToString());}
			if(data.TryGetValue("releasedate", out val)){releasedate = long.Parse(val.ToString());}
			if(data.TryGetValue("event_info", out val)){eventInfo = new EventInfo(val as Dictionary<string,object>);}
			if(data.TryGetValue("aurl", out val)){announceUrl = val.ToString();}
			if(data.TryGetValue("lock", out val)) {
				// Only a value whose text is "1" locks the area. A JSON number 1 also prints as
				// "1".
				isLock = val.ToString() == "1";
			}
			// Reasons are read only for locked areas. An unlocked area ignores them and keeps
			// lockReasons null.
			if (isLock) {
				lockReasons = new List<string>();
				if (data.TryGetValue("reasons", out val)) {
					foreach (object str in val as object[]) {
						lockReasons.Add(str.ToString());
					}
				}
			}
			// Runs last, so chapterId (from qcid) and id (from the base constructor) are both set
			// before the banner asset is registered.
			EventQuestBannerPrefab.AddAsset(loaders.loader, chapterId, id);
		}

		/// <summary>
		/// Only forwards to Area.SetMaster.
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			base.SetMaster(master);
		}
	}

    /// <summary>
    /// One area on a chapter map: its position, route offset, quests, bonus campaign and the
    /// player's current selections.
    /// </summary>
    public class Area
	{
		public int id;
		public int ano;
		public int chapterId;
		public string caption;
		public string name;
		public int type;
		/// <summary>
		/// Built from posx and posy, each 0 when missing.
		/// </summary>
		public Vector2 pos;
		public List<Quest> quests = new List<Quest>();
		public List<SupportUser> users = new List<SupportUser>();
		public List<Party> parties = new List<Party>();
		public bool isnew;
		public bool isclear;
		public string routename;
        public Vector2 routeoffset;
		public int playGroundId = 1;
		public Campaign campaignData;
		public Quest selectedQuest;
		public Party currentParty;
		public SupportUser selectedUser;
		public string campaignText;

		/// <summary>
		/// Order matters here. areabonus is parsed before the quests so each quest can get a copy
		/// of it, and the format merge at the end runs after all quests exist.
		/// </summary>
		public Area(Loaders loaders, IDictionary<string, object> data)
		{
			object val;
			if(data.TryGetValue("id", out val)) { id = int.Parse(val.ToString()); }
			if(data.TryGetValue("ano", out val)) { ano = int.Parse(val.ToString()); }
			if(data.TryGetValue("type", out val)) { type = int.Parse(val.ToString()); }
			// Any nonzero value counts as true, so 2 is also treated as new.
			if(data.TryGetValue("isnew", out val)) { isnew = int.Parse(val.ToString()) != 0; }
			if(data.TryGetValue("isclear", out val)) { isclear = int.Parse(val.ToString()) != 0; }

			float x = 0f;
			float y = 0f;
			if(data.TryGetValue("posx", out val)) { x = float.Parse(val.ToString()); }
			if(data.TryGetValue("posy", out val)) { y = float.Parse(val.ToString()); }
			pos = new Vector2(x, y);

			float rx = 0f;
			float ry = 0f;
			if(data.TryGetValue("rx", out val)) { rx = float.Parse(val.ToString());	 }
			if(data.TryGetValue("ry", out val)) { ry = float.Parse(val.ToString());	 }
			routeoffset = new Vector2(rx,ry);

			if(data.TryGetValue("areabonus", out val))	{
				campaignData = new Campaign(val as Dictionary<string,object>);
			}

			if(data.TryGetValue("quests", out val)){
				// Replaces the initial empty list. ToList runs the Select immediately, so the
				// campaign copies exist before the format merge below.
				quests = (val as object[]).Select(o => {
					Quest quest = new Quest (loaders, o as IDictionary<string,object>);
					// A quest with no campaign of its own gets a copy of the area bonus, unless
					// that bonus is NONE. With an EXP_UP area bonus, for example, a quest without
					// a campaign gets an EXP_UP copy, and a quest with DROP_UP keeps DROP_UP.
					if(campaignData != null && quest.campaignData == null && campaignData.type != Campaign.TYPE.NONE) {
						quest.campaignData = new Campaign (campaignData);
					}
					return quest;
				}).ToList ();
			}

			if(data.TryGetValue("cp_text", out val))	{ campaignText = val.ToString();	}

			// The route name is just the area number as text, so ano 3 gives "3".
			routename = ano.ToString();
			// Takes the first quest whose campaign has a non-empty format. If the area has no
			// campaign, it takes that quest's Campaign object itself, shared rather than copied.
			// Otherwise only the format is copied onto the area. Quests that got copies earlier
			// keep the area's previous format.
			Quest fQuest = quests.FirstOrDefault (q => q.campaignData != null && !string.IsNullOrEmpty (q.campaignData.format));
			if(fQuest != null) {
				if(campaignData == null) {
					campaignData = fQuest.campaignData;
				} else {
					campaignData.format = fQuest.campaignData.format;
				}
			}
		}

		/// <summary>
		/// An id that is missing from the master leaves the area untouched. Quests whose questId is
		/// not in the master area keep the name and number that came from the server.
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			ChapterMasterArea area = master.GetArea(id);
			if(area != null) {
				// Fills the localized "QST_AREA_FMT" pattern with the master area number.
				this.caption = string.Format(Localization.Get("QST_AREA_FMT"), area.no);
				this.name = area.name;
				foreach(Quest quest in quests) {
					if(area.quest.ContainsKey(quest.questId)) {
						quest.SetMaster(area.quest[quest.questId], this.chapterId);
					}
				}
			}
		}
	}

	/// <summary>
	/// A chapter's detail data: its areas, support users, parties and completion state, with master
	/// text added later by SetMaster.
	/// </summary>
	public class Chapter
	{
		public int id;
		public string cname;
		public string caption;
		public string title;
		public List<Area> areas = new List<Area>();
		public List<SupportUser> users = new List<SupportUser>();
		public List<Party> parties = new List<Party>();
		public bool bonus;
		public int comp;
		public int compmax;
		/// <summary>
		/// comp divided by compmax. It stays 0 when compmax is 0 or missing.
		/// </summary>
		public float complete;
		public CLEARTYPE clear;
		public bool isSecretClear;
		public Area newest;
		public int mapAssetId;
		public int naviAssetId;
		public int naviOffset;
		public string firstStory = string.Empty;
		public int lastusepid;
		public ChapterMaster masterData;
		public bool isSurprise;

		/// <summary>
		/// defAreaId chooses which area becomes newest. Its default of 0 selects an area only if
		/// one has id 0.
		/// </summary>
		public Chapter(Loaders loaders, IDictionary<string,object> data, int defAreaId = 0)
		{
			Area defArea = null;
			object obj;
			if(data.TryGetValue("chapter", out obj ))
			{
				// Parsed before the areas so that id is known when each area's chapterId is
				// assigned. Without a "chapter" entry, areas get chapterId 0.
				LoadChapter (obj as IDictionary<string, object>);
			}

			if(data.TryGetValue("areas", out obj)){
				foreach(object jso in obj as object[]){ 
					Area area = new Area(loaders, jso as IDictionary<string,object>);
					// The last area flagged isnew wins, in the same way as in EventQuestData.
					if(area.isnew) { newest = area; }
					if(area.id == defAreaId) { defArea = area; } 
					((Area)area).chapterId = id;
					areas.Add(area);
				}
			}

			// The order of priority is the area matching defAreaId, then the last flagged area,
			// then the last area. With no areas and no match, areas[-1] throws
			// ArgumentOutOfRangeException.
			if(defArea != null) { newest = defArea; }
			if(newest == null) { newest = areas[areas.Count-1]; }
		
			if (data.TryGetValue("users", out obj)) {
				foreach(object jso in (obj as object[])){ users.Add(new SupportUser(loaders, jso as IDictionary<string,object>)); }
			}
			
			if (data.TryGetValue("parties", out obj)) {
				foreach(object jso in (obj as object[])){	parties.Add(new Party(loaders, jso as IDictionary<string,object>));}
			}
			if(data.TryGetValue("lastusepid", out obj)) { lastusepid = int.Parse(obj.ToString());}

			if(data.TryGetValue("surprise", out obj)) {
				isSurprise = int.Parse (obj.ToString ()) == 1;
			}
		}

		/// <summary>
		/// Reads the chapter's own fields. It is public, so it can be called again on an existing
		/// Chapter. Values for missing keys carry over from before.
		/// </summary>
		public void LoadChapter(IDictionary<string,object> data)
		{
			object obj;
			if(data.TryGetValue("id", out obj))
			{
				id = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("mapid", out obj))
			{
				mapAssetId = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("ncid", out obj))
			{
				naviAssetId = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("ncoffset", out obj))
			{
				naviOffset = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("clear", out obj))
			{
				clear = (CLEARTYPE)int.Parse(obj.ToString());
			}
			if(data.TryGetValue("scclear", out obj))
			{
				// Any nonzero value means the secret clear is done.
				isSecretClear = int.Parse(obj.ToString()) == 0 ? false : true;
			}
			if(data.TryGetValue("comp", out obj))
			{
				comp = int.Parse(obj.ToString());
			}
			if(data.TryGetValue("compmax", out obj))
			{
				compmax = int.Parse(obj.ToString());
			}
			// For example, comp 3 and compmax 4 give 0.75. The check avoids dividing by zero, and
			// complete keeps its previous value when compmax is 0.
			if(compmax != 0)
			{
				complete = (float)comp/(float)compmax;
			}
			if(data.TryGetValue("story", out obj))
			{
				firstStory = obj.ToString();
			}
		}

		/// <summary>
		/// Stores the master and pushes it down to every area. The {0:00} format pads to two
		/// digits, so no 5 gives "Chapter.05" and no 123 gives "Chapter.123".
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			masterData = master;
			cname = string.Format("Chapter.{0:00}", master.no);
			caption = master.capt;
			title = master.name;
			foreach (Area area in areas) {
				area.SetMaster(master);
			}
		}
	}

	/// <summary>
	/// Adds a monster icon asset, built from the same AssetBundleLoader, to the base loaders.
	/// </summary>
	public class Loaders : BonusData.Loaders
	{
        public MonsterIconAsset monsterIconAsset;

        public Loaders(AssetBundleLoader loader) : base(loader)
        {
            this.monsterIconAsset = new MonsterIconAsset(loader);
        }
	}
}

namespace QuestData
{
	/// <summary>
	/// One chapter entry on the world map, with completion state, position and master text.
	/// </summary>
	public class ChapterSummary
	{
		public int id;
        public string cname;
		public string caption;
        public string title;
        public Vector2 pos;
		/// <summary>
		/// True only when the server sent both posx and posy. In that case SetMaster keeps the
		/// server position instead of the master one.
		/// </summary>
		public bool initpos;
		public int comp;
		public int compmax;
		public float complete;
		public bool isnew;
		public CLEARTYPE clear;
		public bool isSecretClear;

		public ChapterSummary(IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("id", out val)) { id = int.Parse(val.ToString()); }
			if(data.TryGetValue("isnew", out val)) { isnew = int.Parse(val.ToString()) != 0; }
			if(data.TryGetValue("clear", out val)) { clear = (CLEARTYPE)int.Parse(val.ToString()); }
			if(data.TryGetValue("scclear", out val)){ isSecretClear = int.Parse(val.ToString()) == 0 ? false : true; }
			if(data.TryGetValue("comp", out val)) { comp = int.Parse(val.ToString()); }
			if(data.TryGetValue("compmax", out val)) { compmax = int.Parse(val.ToString()); }
			if(compmax != 0) { complete = (float)comp/(float)compmax; }
			// posy is looked at only when posx exists. With only one of them, pos stays at zero
			// and initpos stays false.
			if(data.TryGetValue("posx", out val))
			{
				float x = float.Parse(val.ToString());
				if(data.TryGetValue("posy", out val))
				{
					float y = float.Parse(val.ToString());
					pos = new Vector2(x, y);
					initpos = true;
				}
			}
		}

		/// <summary>
		/// An id that is not in the master leaves this entry unchanged. The position comes from the
		/// master only when the server gave none.
		/// </summary>
		public void SetMaster(WorldMaster master)
		{
			WorldMasterChapter ch = master.Get(this.id);
			if(ch != null)
			{
                cname = string.Format("Chapter.{0:00}", ch.no);
				caption = ch.caption;
                title = ch.name;
				if(!this.initpos)
				{
					pos = new Vector2(ch.posx, ch.posy);
				}
			}
		}
	}

	/// <summary>
	/// A surprise chapter with its own world map id, which defaults to 99 when the response has
	/// none.
	/// </summary>
	public class SurpriseQuestData
	{
		public ChapterSummary chapter;
		public int mapid = 99;

		public SurpriseQuestData(IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("mapid", out val)) { mapid = int.Parse(val.ToString()); }
			// chapter stays null when the key is missing.
			if(data.TryGetValue("chapter", out val)) { chapter = new ChapterSummary(val as IDictionary<string,object>); }
		}
	}

	/// <summary>
	/// World map data: chapter entries, the map texture name, lock and new flags for event and
	/// special, and banner links.
	/// </summary>
	public class WorldData
	{
		public List<ChapterSummary> chapters = new List<ChapterSummary>();
		public int mapId;
		/// <summary>
		/// Default map size and scale. No code in this file changes them.
		/// </summary>
		public int mapWidth = 1600;
		public int mapHeight = 940;
		public float mapScale = 1f;
		public string textureAssetName;
		public bool isLockedEvent;
		public bool isLockedSpecial;
		public bool isNewEvent;
		public bool isNewSpecial;
		public bool isEnableRestart;
		public bool isLastNoQpt;
		public string entryVoiceId;
		public SurpriseQuestData surprise;
		public string bannerUrl;
		public string announceUrl;
		/// <summary>
		/// Starts as the localized "CMN_LIMITED_TIME" text. The server's ev_event_text and
		/// sp_event_text replace it when present.
		/// </summary>
		public string eventEventNowText = Localization.Get("CMN_LIMITED_TIME");
		public string specialEventNowText = Localization.Get("CMN_LIMITED_TIME");
		public int lockChapter;
		public bool colosseumTips;

		public WorldData(IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("chapters", out val)) {
				foreach(object obj in (val as object[])) { chapters.Add(new ChapterSummary(obj as IDictionary<string,object>)); }
			}
			if(data.TryGetValue("surprise", out val)) {
				// The surprise chapter is placed at index 0, ahead of the regular chapters. It is
				// inserted as-is, even when it is null.
				surprise = new SurpriseQuestData(val as IDictionary<string,object>); chapters.Insert(0, surprise.chapter);
				// mapId is not read in this branch and stays 0. The texture name uses the surprise
				// map id instead, so the default 99 gives "quest/world/world_99".
				textureAssetName = "quest/world/world_" + surprise.mapid.ToString();
			}
			else
			{
				if(data.TryGetValue("mapid", out val)) { mapId = int.Parse(val.ToString()); }
				// Without mapid, the texture name becomes "quest/world/world_0".
				textureAssetName = "quest/world/world_" + mapId.ToString();
			}
			// These flags are true only when the value's text is exactly "1".
			if(data.TryGetValue("islocked_event", out val)) { isLockedEvent = val.ToString() == "1";	}
			if(data.TryGetValue("islocked_special", out val)) { isLockedSpecial = val.ToString() == "1"; }
			if(data.TryGetValue("isnew_event", out val)) { isNewEvent = val.ToString() == "1";	}
			if(data.TryGetValue("isnew_special", out val)) { isNewSpecial = val.ToString() == "1"; }
			if(data.TryGetValue("entryvoice", out val)){entryVoiceId = val.ToString();}
			if(data.TryGetValue("isenable_restart", out val)){isEnableRestart = val.ToString() == "1";}
			if(data.TryGetValue("is_last_no_qpt", out val)){isLastNoQpt = val.ToString() == "1";}
			if(data.TryGetValue("ev_event_text", out val)) {eventEventNowText = val.ToString();}
			if(data.TryGetValue("sp_event_text", out val)) {specialEventNowText = val.ToString();}
			if(data.TryGetValue("banner_url", out val)){bannerUrl = val.ToString();}
			if(data.TryGetValue("announce_url", out val)){announceUrl = val.ToString();}
		}

		public void SetMaster(WorldMaster master)
		{
			foreach(ChapterSummary ch in chapters)
			{
				ch.SetMaster(master);
			}
		}

		/// <summary>
		/// Linear search that returns the first entry with a matching id, or null when there is
		/// none.
		/// </summary>
		public ChapterSummary GetChapterData(int id)
		{
			foreach(ChapterSummary chd in chapters)
			{
				if(id == chd.id){return chd;}
			}
			return null;
		}
	}

	/// <summary>
	/// One chapter's fixed text and default world map position, read from the world master.
	/// </summary>
	public class WorldMasterChapter
	{
		public int id;
		public int no;
		public string cname;
		public string name;
		public string caption;
		public float posx;
		public float posy;

		public WorldMasterChapter(IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("id", out val)) { id = int.Parse(val.ToString()); }
			if(data.TryGetValue("no", out val)) { no = int.Parse(val.ToString()); }
			if(data.TryGetValue("cname", out val)) { cname = val.ToString(); }
			if(data.TryGetValue("name", out val)) { name = val.ToString(); }
			if(data.TryGetValue("capt", out val)) { caption = val.ToString(); }
			if(data.TryGetValue("posx", out val)) { posx = float.Parse(val.ToString()); }
			if(data.TryGetValue("posy", out val)) { posy = float.Parse(val.ToString()); }
		}
	}

	/// <summary>
	/// Chapter master for the world map, read from a JSON object whose keys are chapter ids.
	/// </summary>
	public class WorldMaster
	{
		private Dictionary<int, WorldMasterChapter> list = new Dictionary<int, WorldMasterChapter>();

		//	ctor
		public WorldMaster(TextAsset asset)
		{
			// Each top-level key must parse as an int. Keys such as "12" and "012" both map to 12,
			// and the later one overwrites the earlier.
			Dictionary<string,object> data = Json.Deserialize(new StringReader(asset.text)) as Dictionary<string, object>;
			foreach(KeyValuePair<string,object> obj in data)
			{
				WorldMasterChapter chapter = new WorldMasterChapter(obj.Value as IDictionary<string,object>);
				list[int.Parse(obj.Key)] = chapter;
			}
		}

		/// <summary>
		/// An unknown id makes the indexer throw KeyNotFoundException, which is caught and turned
		/// into a null return.
		/// </summary>
		public WorldMasterChapter Get(int id)
		{
			try {
				return this.list[id];
			} catch {
				return null;
			}
		}
	}

	/// <summary>
	/// Fixed number, name and caption for one quest.
	/// </summary>
	public class ChapterMasterQuest
	{
		public int id;
		public int no;
		public string name;
		public string capt;

		public ChapterMasterQuest(IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("id", out val)) { id = int.Parse(val.ToString()); }
			if(data.TryGetValue("no", out val)) { no = int.Parse(val.ToString()); }
			if(data.TryGetValue("name", out val)) { name = val.ToString(); }
			if(data.TryGetValue("capt", out val)) { capt = val.ToString(); }
		}
	}

	/// <summary>
	/// Master text for one area. Its quest dictionary is keyed by the parsed JSON object keys, not
	/// by each quest's "id" field.
	/// </summary>
	public class ChapterMasterArea
	{
		public int id;
		public int no;
		public string name;
		public Dictionary<int, ChapterMasterQuest> quest = new Dictionary<int, ChapterMasterQuest>();

		public ChapterMasterArea(IDictionary<string,object> data)
		{
			object val;
			if(data.TryGetValue("id", out val)) { id = int.Parse(val.ToString()); }
			if(data.TryGetValue("no", out val)) { no = int.Parse(val.ToString()); }
			if(data.TryGetValue("name", out val)) { name = val.ToString(); }
			if(data.TryGetValue("quest", out val))
			{
				// Cast to the concrete Dictionary type. Any other IDictionary implementation gives
				// null here, and the foreach then throws.
				Dictionary<string,object> data2 = val as Dictionary<string, object>;
				foreach(KeyValuePair<string,object> obj in data2)
				{
					ChapterMasterQuest ques = new ChapterMasterQuest(obj.Value as IDictionary<string,object>);
					quest[int.Parse(obj.Key)] = ques;
				}
			}
		}

		/// <summary>
		/// Returns null for an unknown id. Area.SetMaster does not call this; it uses ContainsKey
		/// and the indexer.
		/// </summary>
		public ChapterMasterQuest GetQuest(int id)
		{
			try {
				return this.quest[id];
			} catch {
				return null;
			}
		}
	}

	/// <summary>
	/// One chapter's master JSON, holding chapter text and an area dictionary keyed by area id.
	/// Area.SetMaster looks areas up in it by id.
	/// </summary>
	public class ChapterMaster
	{
		public int id;
		public int no;
		public string cname;
		public string name;
		public string capt;
        public string textDefault;
        public string textBad;
        public string textGood;
		public int mapid;
		public Dictionary<int, ChapterMasterArea> areas = new Dictionary<int, ChapterMasterArea>();

		/// <summary>
		/// The whole asset text is parsed as one JSON object. A null asset makes asset.text throw.
		/// </summary>
		public ChapterMaster(TextAsset asset)
		{
			object val;
			IDictionary<string,object> data = Json.Deserialize(new StringReader(asset.text)) as IDictionary<string, object>;
			if(data.TryGetValue("id", out val)) { id = int.Parse(val.ToString()); }
			if(data.TryGetValue("no", out val)) { no = int.Parse(val.ToString()); }
			if(data.TryGetValue("cname", out val)) { cname = val.ToString(); }
			if(data.TryGetValue("name", out val)) { name = val.ToString(); }
			if(data.TryGetValue("capt", out val)) { capt = val.ToString(); }
			if(data.TryGetValue("txtdef", out val)) { textDefault = val.ToString(); }
			if(data.TryGetValue("txtbad", out val)) { textBad = val.ToString(); }
			if(data.TryGetValue("txtgood", out val)) { textGood = val.ToString(); }
			if(data.TryGetValue("mapid", out val)) { mapid = int.Parse(val.ToString()); }
			// Area keys are parsed as ints, and a later duplicate overwrites an earlier one.
			if(data.TryGetValue("area", out val))
			{
				Dictionary<string,object> data2 = val as Dictionary<string, object>;
				foreach(KeyValuePair<string,object> obj in data2)
				{
					ChapterMasterArea area = new ChapterMasterArea(obj.Value as IDictionary<string,object>);
					areas[int.Parse(obj.Key)] = area;
				}
			}
		}

		/// <summary>
		/// Returns null for an unknown area id, and Area.SetMaster then skips that area.
		/// </summary>
		public ChapterMasterArea GetArea(int id)
		{
			try {
				return this.areas[id];
			} catch {
				return null;
			}
		}
	}
}

namespace QuestData
{
	/// <summary>
	/// Ids and selections for a boss quest, copied from a Play object.
	/// </summary>
	public class QuestBossBootParam
	{
		public int chapterId;
		public int chapterNo;
		public int areaId;
		public int areaNo;
		public int questId;
		public int partyGid;
		public int partyId;
		public string supportUserId;
		public List<string> cids;
		public Party party;
		public SupportUser support;
		public QUESTTYPE qType;
		public RetryInfo retryInfo;
		public RESULTTYPE next;
		public bool autoSkip;

		public QuestBossBootParam(Play playData, List<string> cids, bool autoMode)
		{
			chapterId = playData.chapterId;
			chapterNo = playData.chapterNo;
			areaId = playData.areaId;
			areaNo = playData.areaNo;
			questId = playData.questId;
			partyGid = playData.partyGid;
			partyId = playData.partyId;
			// "0" stands in when no support user was chosen.
			supportUserId = playData.support == null ? "0" : playData.support.uid;
			// The caller's list reference is stored, so later changes to that list show up here
			// too.
			this.cids = cids;
			this.party = playData.party;
			this.support = playData.support;
			qType = playData.qType;
			retryInfo = playData.retryInfo;
			next = playData.bossnext;
			autoSkip = autoMode;
		}

		/// <summary>
		/// Leaves every field at its default.
		/// </summary>
		public QuestBossBootParam () {}
	}

	/// <summary>
	/// Holds a ground id and an optional callback for the debug path of quest play.
	/// </summary>
	[Serializable]
	public class QuestPlayBootParamDebug
	{
		public delegate void OnFinishedCallback ();
		public OnFinishedCallback onFinished;

		public int groundId;

		public QuestPlayBootParamDebug (int ground)
		{
			this.groundId = ground;
		}
	}

	/// <summary>
	/// Ids needed to start quest play, plus optional debug settings.
	/// </summary>
	[Serializable]
	public class QuestPlayBootParam
	{
		public int chapterId;
		public int questId;
		public int partyGid;
		public int partyId;
		public string supportUserId;
		public QuestPlayBootParamDebug debug;
		public QUESTTYPE qType;
	}

	public class QuestPlayBootParamWrapper {
		public QuestPlayBootParam bootParam;
	}

	/// <summary>
	/// areaId and questId default to 0 when only the chapter is given.
	/// </summary>
	public class QuestAreaBootParam
	{
		public int chapterId;
		public int areaId;
		public int questId;

		public QuestAreaBootParam (int qcid, int qaid = 0, int qid = 0)
		{
			this.chapterId = qcid;
			this.areaId = qaid;
			this.questId = qid;
		}
	}

	/// <summary>
	/// Holds a chapter id and a new chapter id.
	/// </summary>
	public class BootParam
	{
		public int chapterId;
		public int newChapterId;
	}
}
