/*
 * Holds one party's data and its place in the list, and fills its character slots from the data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tournament
{
	public class BattleParty : MonoBehaviour
	{

		/// <summary> 並び順</summary>
		[HideInInspector] public int index;

		/// <summary> パーティ情報</summary>
		[HideInInspector] public BattlePartyData data;

		/// <summary> パーティごとに表示するキャラ達</summary>
		public List<BattlePartyChara> chars = new List<BattlePartyChara>();

		public void Init(CharacterIconAsset asset, BattlePartyData data)
		{
			this.data = data;

			int len = chars.Count;
			for (int i = 0; i < len; i++) {
				chars[i].Init(asset, data.GetChara(i));
			}

			return;
		}

		/// <summary>
		/// パーティ名を取得する
		/// </summary>
		/// <returns>The name.</returns>
		public string GetName() {
			// An unnamed party at index 2 shows as the localized party label followed by 3.
			if (this.data != null && !string.IsNullOrEmpty (this.data.name)) {
				return this.data.name;
			}
			// 名前が無い時は共通のパーティ名と番号で表記
			return (Localization.Get("CMN_PARTY") + (this.index + 1).ToString());
		}
	}
}
