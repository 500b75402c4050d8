/*
 * Two enums label an announcement: GENRE runs 0 to 3, and TYPE is a numbered code set with gaps.
 */
using UnityEngine;

namespace AnnounceData
{
	public enum GENRE
	{
		ANNOUNCEMENT,
		MAINTENANCE,
		PLAYGUIDE,
		PLAYTECHNIC
	}

	public enum TYPE
	{
		NONE,
		WEBVIEW,
		APPVIEW,
		OUTER_URL,
		/// <summary>
		/// Numbering jumps to 10 here, so 4 to 9 have no name.
		/// </summary>
		QUESTAREA = 10,
		GACHA,
		BATTLETOP,
		COLOSSEUM,
		GUILD = 14,
		TOUNAMENT = 15,
		SHINOU = 16,
		TOPICS = 100,
		CROPRO = 101
	}
}
