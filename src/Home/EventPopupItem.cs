/*
 * Fills an event popup item's title, period, banner texture, info text, ranking panels, jump
 * button and notice count from an EventInfo, and blanks most of them when given null. Each ranking
 * panel writes its personal or guild header, then shows the rank and points or hides itself, and
 * can open the common ranking scene for its data.
 */
using UnityEngine;

namespace Home {
	public class EventPopupItemBase : MonoBehaviour {

		[SerializeField] protected UILabel    title;
		[SerializeField] protected UILabel    period;
		[SerializeField] protected UITexture  texture;
		[SerializeField] protected UILabel    infoLabel;
		[SerializeField] protected UISprite   buttonSprite;
		[SerializeField] protected UILabel    buttonLabel;
		[SerializeField] protected NoticeNumPrefab  noticeNum;
		[SerializeField] protected UIGrid           grid;
		[SerializeField] protected EventPopupItemRanking personal;
		[SerializeField] protected EventPopupItemRanking guild;

		/// <summary>
		/// Must be assigned before data, otherwise the banner texture is not loaded.
		/// </summary>
		[HideInInspector] public AssetBundleLoader loader;

		protected EventInfo _data = null;
		public virtual EventInfo data {
			get { return _data; }
			set {
				_data = value;
				if(_data != null) {
					this.title.text  = _data.title;
					this.period.text = _data.period;
					// When there is no asset or loader, the texture is left as it was rather than
					// cleared.
					if(!string.IsNullOrEmpty(_data.banner_asset) && !string.IsNullOrEmpty(_data.banner_name) && loader != null) {
						this.texture.mainTexture = loader.LoadObject(_data.banner_asset, _data.banner_name) as Texture2D;
					}
					this.infoLabel.text = _data.info;

					// ランキング有効チェックは各ランキング表示の内部で行っている
					personal.data = _data.ranking;
					guild.data    = _data.guild_ranking;

					// ジャンプボタンの設定
					if(!string.IsNullOrEmpty(_data.bt_sprite)) {
						buttonSprite.gameObject.SetActive(true);
						buttonSprite.spriteName = _data.bt_sprite;
					}
					else {
						buttonSprite.gameObject.SetActive(false);
					}
					// The label text is set even when the button sprite is hidden.
					buttonLabel.text = _data.bt_label;

					// お知らせ
					noticeNum.Init(_data.num);
				}
				else {
					this.title.text  = string.Empty;
					this.period.text = string.Empty;
					this.texture.mainTexture = null;
					this.infoLabel.text = string.Empty;
					personal.data = null;
					guild.data    = null;
					buttonSprite.gameObject.SetActive(false);
				}
				// Re-laid out after the ranking panels may have been shown or hidden.
				grid.Reposition();
			}
		}

		/// <summary>
		/// ジャンプボタンを押されたら
		/// </summary>
		public void OnPressJump() {
			EventPopup.JumpScene(_data);
		}
	}

	public class EventPopupItemRanking : MonoBehaviour {
		public enum RANKINGTYPE {
			PERSONAL,
			GUILD,
		}

		[SerializeField] public RANKINGTYPE type = RANKINGTYPE.PERSONAL;
		[SerializeField] UILabel    rank;
		[SerializeField] UILabel    point;
		[SerializeField] protected UISprite titleback;
		[SerializeField] protected UILabel  title;

		protected EventRanking _data = null;
		public virtual EventRanking data {
			get { return _data; }
			set {
				// The header is written before the null check, so it is set even when the panel
				// ends up hidden.
				if(type == RANKINGTYPE.GUILD) {
					titleback.spriteName = "guild_data_guildname";
					title.text = Localization.Get("MYPG_GUILD_RANKING");
				}
				else {
					titleback.spriteName = "common_nameribbon_green";
					title.text = Localization.Get("MYPG_PERSONAL_RANKING");
				}

				_data = value;
				if(_data != null) {
					this.gameObject.SetActive(true);
					// A rank of 0 shows "--"; otherwise 12345 becomes "12,345", followed by the
					// localized rank unit.
					this.rank.text  = (_data.rank == 0 ? "--" : _data.rank.ToString("#,0")) + Localization.Get("CMN_RANK_UNIT");
					this.point.text = _data.point.ToString("#,0") + "pt";
				}
				else {
					this.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// ボタンを押したらランキング画面へジャンプ
		/// </summary>
		public void OnPressButton() {
			// Without data, the press does nothing.
			if (_data != null)
			{
				Ranking.CommonRanking.Param param = new Ranking.CommonRanking.Param(
					(Ranking.AddSceneParam)_data.category, _data.type, _data.subtype, null);
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, param);
			}
		}
	}
}
