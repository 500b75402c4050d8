/*
 * Fills one chat message row. Init sets the sender icon and name, the master marks, the relative
 * send time, either a stamp sprite or unescaped text, and colours for own or other messages.
 * SetupSize measures the row from the text or stamp height, stores size and pos on the message
 * data, and returns the offset for the next row below.
 */
using UnityEngine;

public class MessageItem : MonoBehaviour {
	public CharacterIconBase      icon;
	public UILabel                name;
	public UILabel                date;
	public UILabel                msg;
	public UISprite               stamp;
	public UISprite               bg;					
	public GameObject             masterMark;
	public GameObject             subMasterMark;

	[HideInInspector]
	private Commons.ChatStampUtility chatStamp;

	internal virtual void Init(CharacterIconBase.Data user, string userName, CharacterIconAsset iconAsset, MessageRoomData.MessageData data, bool isSelf, bool isMaster = false, bool isSubmaster = false, Commons.ChatStampUtility chatStamp = null) {
		this.chatStamp = chatStamp;
		// The icon's collider is disabled so it takes no taps in this row.
		icon.GetComponent<BoxCollider>().enabled = false;
		if(user != null) {
			icon.Init(user, iconAsset, null);
			name.text                    = userName;
		}
		else {
			name.text                    = "";
		}
		masterMark.SetActive(isMaster);
		// Only one mark shows; master takes precedence over sub-master.
		subMasterMark.SetActive(!isMaster && isSubmaster);
		date.text                    = "";
		// The date must match "yyyy-M-d H:m:s" or ParseExact throws; it is compared with local
		// DateTime.Now.
		System.DateTime senddate = System.DateTime.ParseExact(data.date, "yyyy-M-d H:m:s", null);
		System.TimeSpan span = System.DateTime.Now - senddate;
		// Drops fractional seconds before picking a unit.
		System.TimeSpan span2 = System.TimeSpan.FromSeconds((long)span.TotalSeconds);
		// Picks the largest unit: 26 hours shows 1 day, 90 minutes shows 1 hour, and 30 seconds
		// shows 1 minute.
		if(span2.Days > 0) {
			date.text = Localization.Format("GLD_SEND_DAYS_FORMAT", span2.Days);
		}
		else if(span2.Hours > 0) {
			date.text = Localization.Format("GLD_SEND_HOURS_FORMAT", span2.Hours);
		}
		else {
			int minutes = span2.Minutes;
			if(minutes == 0) { minutes = 1; }
			date.text = Localization.Format("GLD_SEND_MINITES_FORMAT", minutes);
		}
		// When the message resolves to a stamp, the text is cleared and the stamp sprite is shown
		// instead.
		if(chatStamp != null && chatStamp.TryToSetStampSprite(data.msg, stamp)) {
			msg.text = string.Empty;
		} else {
			// Turns "[rn]" into newlines, \" into " and \\ into \.
			msg.text                     = data.msg.Replace("[rn]", System.Environment.NewLine).Replace("\\\"", "\"").Replace("\\\\", "\\");
		}
		if(isSelf){
			bg.spriteName                = "guild_bg_message_name_player";
			date.color = name.color      = Color.black;
			Color color;
			if(ColorUtility.TryParseHtmlString("#FFFFBE", out color)) {
				msg.color                = color;
			}
		}
		else {
			bg.spriteName                = "guild_bg_message_name_other";
			name.color = msg.color = date.color  = Color.white;
		}
	}

	public float SetupSize(MessageRoomData.MessageData data, float offset) {
		int stamp_height = Commons.ChatStampUtility.GetStampHeight(data.msg);
		if(chatStamp != null && stamp_height > 0) {
			msg.text = string.Empty;
		} else {
			msg.text   = data.msg.Replace("[rn]", System.Environment.NewLine).Replace("\\\"", "\"").Replace("\\\\", "\\");
		}
		// Counts 16-unit lines, adding one for a stamp: label height 48 gives 3 lines, and stamp
		// height 64 gives 64/16+1 = 5.
		int msg_height = Mathf.Max(stamp_height, msg.height) / 16 + (stamp_height > 0 ? 1 : 0);
		// The first two lines fit in the base height of 100, so 3 lines give 116 and 5 lines give
		// 148.
		int msg_offset = (msg_height - 2) * 16;
		if(msg_offset < 0) { msg_offset = 0; }
		data.size      = 100 + msg_offset;
		data.pos       = offset;
		// Rows stack downward, so the next row starts at offset minus this row's size.
		return offset - data.size;
	}
}
