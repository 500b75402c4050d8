/*
 * Fills one MVP entry of a link field result. When the data has content, it shows the user's icon,
 * name and titles and picks the heading sprite, description and value format by MVP type. Without
 * data, the user group is hidden. The heading sprite is shown only for the first entry, whether or
 * not it has data.
 */
using Commons;
using UnityEngine;

namespace LinkField {
	public class LinkFieldMVPPrefab : MonoBehaviour {
		// ラベルのスプライト
		[SerializeField] UISprite			titleSprite;
		[SerializeField] GameObject			dataShowGroup;
		// ユーザ情報(データが無い時は非表示)
		[SerializeField] CharacterIconBase	icon;
		[SerializeField] UILabel			userNameLabel;
		[SerializeField] UserTitlePrefab	titlePrefab;
		[SerializeField] UILabel			descLabel;
		[SerializeField] UILabel			valueLabel;
		
		/// <summary>
		/// 初期化
		/// </summary>
		internal void Init (CharacterIconAsset iconAsset, LinkFieldResultPopup.MvpMemberView.MvpData mvpData) {
			if (mvpData.hasData) {
				dataShowGroup.SetActive(true);
				icon.Init(mvpData.charData, iconAsset);
				icon.enbableCollider = false;
				userNameLabel.text	 = mvpData.name;
				titlePrefab.Init(mvpData.title1, mvpData.title2);
				// どの項目かによって表示を変える
				switch (mvpData.mvpType) {
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.BREAKER:
						titleSprite.spriteName = "obj_text_breaker";
						descLabel.text		   = Localization.Get("LF_SMASHED_COUNT");
						valueLabel.text		   = Localization.Format("CMN_TIMES_UNIT_FORMAT", mvpData.val);
						break;
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.POINT_GETTER:
						titleSprite.spriteName = "obj_text_pointgetter";
						descLabel.text		   = Localization.Get("LF_GET_POINT");
						// Points use a literal "pt" suffix, while the other three types use the
						// localised times format.
						valueLabel.text		   = string.Format("{0}pt", mvpData.val);
						break;
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.SPARKER:
						titleSprite.spriteName = "obj_text_sparker";
						descLabel.text		   = Localization.Get("LF_SPARK_COUNT");
						valueLabel.text		   = Localization.Format("CMN_TIMES_UNIT_FORMAT", mvpData.val);
						break;
					case LinkFieldResultPopup.MvpMemberView.MVP_TYPE.STUNNED:
						titleSprite.spriteName = "obj_text_stunking";
						descLabel.text		   = Localization.Get("LF_STUN_COUNT");
						valueLabel.text		   = Localization.Format("CMN_TIMES_UNIT_FORMAT", mvpData.val);
						break;
				}
			} else {
				dataShowGroup.SetActive(false);
			}
			// 一番目のデータのときだけ表示する
			titleSprite.gameObject.SetActive(mvpData.isFirst);
			// The four heading sprites can differ in size, so the sprite is resized to its image
			// after the name changes.
			titleSprite.MakePixelPerfect();
		}
	}
}
