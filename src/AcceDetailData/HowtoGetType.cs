namespace AcceDetailData
{
	/// <summary>Where an accessory is got (server value "type"; unknown values read as NONE).</summary>
	public enum HOWTOGETTYPE
	{
		NONE = 0,
		GACHA = 1,
		QUESTAREA = 2,
	}

	/// <summary>Whether that source is open (server value "get_status"; unknown values read as STS_ERROR).</summary>
	public enum HOWTOGETSTATUS
	{
		STS_OK = 0,
		STS_GACHA_NO_OPEN = 1,
		STS_QUEST_NO_END = 2,
		STS_QUEST_YET_OPEN = 3,
		STS_ERROR = 99,
	}
}
