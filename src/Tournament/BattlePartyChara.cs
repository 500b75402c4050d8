using UnityEngine;

namespace Tournament
{
    ///-------------------------------------------------------------------------------------------------
    /// <summary>   トーナメントパーティのキャラ.
    /// 	トーナメントパーティ画面で表示されるキャラ用
    /// </summary>
    ///-------------------------------------------------------------------------------------------------
	public class BattlePartyChara : MonoBehaviour
	{
        /// <summary> キャラのアイコン </summary>
		public CharacterIconBase icon;
        /// <summary> キャラのレベル </summary>
		public UILabel level;
        /// <summary> キャラの体力 </summary>
		public UILabel hp;
        /// <summary> キャラの攻撃力 </summary>
		public UILabel atk;
        /// <summary> キャラの防御力 </summary>
		public UILabel def;
        /// <summary> キャラの素早さ </summary>
		public UILabel agi;

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   トーナメント用初期化. </summary>
        /// <param name="asset">    The asset. </param>
        /// <param name="data">     The data. </param>
        ///-------------------------------------------------------------------------------------------------
		public void Init(CharacterIconAsset asset, BattleCharaData data)
		{
			// With null data the labels keep whatever they showed before. Only the tap details are
			// cleared below.
			if (data != null) {
				icon.Init (data, asset, null);
				level.text = data.level.ToString ();
				hp.text = data.hp.ToString ();
				atk.text = data.offense.ToString ();
				def.text = data.defense.ToString ();
				agi.text = data.agility.ToString ();
			}

			// The icon opens a detail view on tap only when a character ID is present. The user ID
			// is fixed to "0" here.
			if (data != null && !string.IsNullOrEmpty (data.cid)) {
				icon.detail = CharacterIconBase.DETAIL.TAP;
				icon.userID = "0";
				icon.charaID = data.cid;
			} else {
				icon.detail = CharacterIconBase.DETAIL.NONE;
				icon.userID = null;
				icon.charaID = null;
			}

			return;
		}

	}
}
