/*
 * Parses a raw dictionary payload into a list of party battalions. Each battalion holds a party
 * group id, a name, a main flag and a PartyData.Parties set built from the same dictionary. The
 * outer constructor reads the "bnparties" array and builds one PartyBattalion per entry, and each
 * battalion then works out is_empty from its members' cids. UpdateMainParty and
 * RecreateCharacterIconAsset then act on every battalion in the list.
 */
using System;
using System.Collections.Generic;

//----------------------------------------------------------------------
// パーティ大隊データクラス
//
// メンバーは 1-5
//----------------------------------------------------------------------

[System.Serializable]
public class PartyBnData
{
	public static int MAX_BT_PARTY_NUM = 3;	// パーティ数
	public static int MAX_PN_PARTY_NUM = 3;	// パーティ数
	public static int MAX_PN_PARTYMEMBER_NUM = 5;	// パーティメンバー数

	[System.Serializable]
	public class PartyBattalion
	{
		public string pgid;		// gid
		public string name;		// パーティ名
		public bool is_main;	// メインフラグ(favorite) 0=NG, 1=True
		public PartyData.Parties	party = new PartyData.Parties();		// 各パーティデータ
		public bool is_empty = true;
		public bool updated;	// 未使用

		// 生データからクラスデータ初期化.
		public PartyBattalion(AssetBundleLoader loader, IDictionary<string, object> data, CharacterIconAsset asset) 
		{
			if (data == null) { return; }

			object obj;
			if(data.TryGetValue("pgid",out obj)) { pgid = obj.ToString(); }
			if(data.TryGetValue("name",out obj)) { name = obj.ToString(); }
			// "main" is parsed as an integer, so any nonzero value such as "2" sets is_main true,
			// and a non-numeric value makes int.Parse throw.
			if(data.TryGetValue("main",out obj)) { is_main = ((int.Parse(obj.ToString()) == 0) ? false : true) ; }

			// パーティ番号クラス.
			party.Init(loader, data, MAX_PN_PARTY_NUM, asset);
			UpdateEmpty();
		}

		/// <summary>
		/// A battalion counts as non-empty as soon as any character in any party has a cid that is
		/// neither null, empty nor "0"; the loops keep going after a match but the result no longer
		/// changes.
		/// </summary>
		public void UpdateEmpty() {
			is_empty = true;
			foreach(PartyData.Party party_node in party.parties) {
				foreach(PartyData.Char c in party_node.chars) {
					if(!string.IsNullOrEmpty(c.cid) && c.cid != "0") {
						is_empty = false;
					}
				}
			}
		}
	}

	public List<PartyBattalion> bnParties = new List<PartyBattalion>();

	// 生データからクラスデータ初期化.
	public PartyBnData(AssetBundleLoader loader, IDictionary<string, object> data, CharacterIconAsset asset) 
	{
		if (data == null) { return; }

		object obj;
		if (data.TryGetValue("bnparties", out obj))
		{
			// An entry that is not a dictionary reaches PartyBattalion as null, which returns
			// early and leaves a default battalion with is_empty true.
			foreach (object o in (obj as object[]))
			{
				bnParties.Add(new PartyBattalion(loader, o as IDictionary<string, object>, asset));
			}
		}
	}

	// メインパーティフラグアップデート.
	public void UpdateMainParty(string pgid)
	{
		foreach (PartyBattalion pb in bnParties)
		{
			// Every battalion whose pgid equals the argument becomes main and all others are
			// cleared, so an unknown pgid leaves none marked.
			pb.is_main = (pb.pgid == pgid) ? true : false;
		}
	}
	/// <summary>
	/// Out-of-range indexes, negative ones included, throw inside List and are caught, so callers
	/// get null instead of an exception.
	/// </summary>
	public PartyBattalion Get(int idx)
	{
		try
		{
			return bnParties[idx];
		}
		catch (System.Exception)
		{
		}
		return null;
	}

	// CharacterIconがLoadしたアセットを使っているため
	// パーティ選択シーンに行く間にLoadした際は
	// 新規でCharacterIconAssetに入れなおす
	public void RecreateCharacterIconAsset(CharacterIconAsset asset)
	{
		if(asset == null)
		{
			return;
		}
		foreach(PartyBattalion battalion in bnParties)
		{
			battalion.party.RecreateCharaIconAsset(asset);
		}
	}
}

[System.Serializable]
class PartyPnBootParam
{
	internal PartyBnData.PartyBattalion battalion;
	internal int selectPid;
}
