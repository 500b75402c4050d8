/*
 * Shows one link field match result row: the opponent's name, both guilds' points with their unit,
 * a split bar and a win or lose sprite. Tapping passes the stored result to the callback given to
 * Init.
 */
using System;
using UnityEngine;

namespace LinkField {
	public class LinkFieldResultPrefab : MonoBehaviour {
		// ラベルたち
		[SerializeField] UILabel vsGuildNameLabel;
		[SerializeField] UISprite myGuildPtBar;
		[SerializeField] UISprite vsGuildPtBar;
		[SerializeField] UILabel myGuildPtLabel;
		[SerializeField] UILabel vsGuildPtLabel;
		// 勝敗のスプライト
		[SerializeField] UISprite resultSprite;
		// ポイントバーの最長の長さ
		private const int pointBarFullWidth = 486;
		// データ
		LinkFieldResult data;
		Action<LinkFieldResult> show;
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="data"></param>
		internal void Init (LinkFieldResult data, Action<LinkFieldResult> show) {
			this.data		= data;
			this.show		= show;
			// ラベルたちを更新
			vsGuildNameLabel.text = data.vsGuildName;
			myGuildPtLabel.text	  = string.Format("{0}{1}", data.myGuildPoint, data.pointUnit);
			vsGuildPtLabel.text	  = string.Format("{0}{1}", data.vsGuildPoint, data.pointUnit);
			// ポイントバーを算出
			float percent		 = (data.myGuildPoint + data.vsGuildPoint != 0) ? (float)data.myGuildPoint / (data.myGuildPoint + data.vsGuildPoint) : 0.5f;
			myGuildPtBar.width   = (int)(pointBarFullWidth * percent);
			vsGuildPtBar.width	 = pointBarFullWidth - myGuildPtBar.width;
			// 勝敗のスプライトを更新
			resultSprite.gameObject.SetActive(data.type != LinkFieldResult.RESULT_TYPE.NONE);
			// Any type other than WIN gets the lose sprite, though NONE has already been hidden
			// above.
			resultSprite.spriteName = string.Format("tournament_text_{0}", data.type == LinkFieldResult.RESULT_TYPE.WIN ? "win" : "lose");
		}

		public void OnTapToShowMVP () {
			if (show != null) show(this.data);
		}
	}
}
