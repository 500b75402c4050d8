using System;
using System.Collections.Generic;

/// <summary>
/// The player's own status (DataManager.playerData, the header's numbers), read from the "player" map of
/// a server answer. A key that is missing keeps the value held before.
/// </summary>
public class PlayerData
{
	public string uid = string.Empty;
	public int level;
	public long exp;
	public long expmax;
	public int coin;
	public int gran;
	public int qpt;
	public int qptmax;
	// Unix time when quest points are full again; 0 means they are full.
	public long rectime;
	public int title1;
	public int title2;
	public int naviid;

	public PlayerData(IDictionary<string, object> data)
	{
		Init(data);
	}

	public void Init(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		object v;
		if (data.TryGetValue("uid", out v) && v != null) uid = v.ToString();
		if (data.TryGetValue("level", out v)) level = int.Parse(v.ToString());
		if (data.TryGetValue("exp", out v)) exp = long.Parse(v.ToString());
		if (data.TryGetValue("expmax", out v)) expmax = long.Parse(v.ToString());
		if (data.TryGetValue("coin", out v)) coin = int.Parse(v.ToString());
		if (data.TryGetValue("gran", out v)) gran = int.Parse(v.ToString());
		if (data.TryGetValue("qpt", out v)) qpt = int.Parse(v.ToString());
		if (data.TryGetValue("qptmax", out v)) qptmax = int.Parse(v.ToString());
		if (data.TryGetValue("rectime", out v)) rectime = long.Parse(v.ToString());
		if (data.TryGetValue("title1", out v)) title1 = int.Parse(v.ToString());
		if (data.TryGetValue("title2", out v)) title2 = int.Parse(v.ToString());
		if (data.TryGetValue("naviid", out v)) naviid = int.Parse(v.ToString());
	}
}
