/*
 * Binds one player record to a ranking row of NGUI widgets and raises a click event when the row's
 * character icon is pressed. Assigning `data` fills every widget at once: rank badge, icon,
 * titles, name, rate, guild and stage. Assigning null resets them to placeholders. The static
 * stage helpers turn a stage number into a sprite name and localized text, and other code may call
 * them too. `asset` must be set before `data`, because the setter passes it to the icon.
 */
using UnityEngine;
using ProtocolService;
using System;
using System.Collections.Generic;
using Commons;

namespace RateBattle
{
    // 個別プレイヤーアイテム
	public class RankItem : MonoBehaviour {
        #region SerializeField
		/// <summary>
		/// All of these are wired in the Inspector, and the data setter writes to each one without
		/// checking for null, so every field must be assigned.
		/// </summary>
		[SerializeField] private UISprite			rankSprite;
		[SerializeField] private UILabel			rankLabel;
		[SerializeField] private CharacterIconBase	icon;
		[SerializeField] private UserTitlePrefab	titlePrefab;
		[SerializeField] private UILabel			nameLabel;
		[SerializeField] private UILabel			rateLabel;
		[SerializeField] private UILabel			guildLabel;
		[SerializeField] private UISprite			stageSprite;
		[SerializeField] private UILabel			stageLabel;
        #endregion

        #region Public
        // プレイヤー押下コールバック宣言
        public delegate void OnPressItem( RankItem item );
        // プレイヤー押下コールバック
        public OnPressItem onClick;
        // 情報アイコンAsset
        [HideInInspector] public CharacterIconAsset asset;
        #endregion

        #region PrivateParams
        // ユーザー情報
        private UserData _data;
        #endregion

        #region Properites
		// ユーザー情報プロパティ
		public UserData data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;

				// A null record goes to the else branch, which clears every widget so a reused row
				// shows no stale player.
				if( _data != null ){
					SetRank( _data.rank );
					icon.Init( _data.favorite, asset, null );
					// The click is hooked only when there is a record; the null branch removes it,
					// so an empty row never raises onClick.
					icon.onClickCallback	= this.OnClickIcon;
					titlePrefab.Init( _data.title1, _data.title2 );
					nameLabel.text			= _data.uname;
					// A rate of zero or below shows as "--"; for example 0 gives "--" and 1500
					// gives "1500".
					rateLabel.text			= _data.rate <= 0 ? "--" : _data.rate.ToString();
					// An empty or null guild name falls back to a localized text.
					guildLabel.text			= !String.IsNullOrEmpty( _data.guildname ) ? _data.guildname : Localization.Get( "GLD_NOT_BELONG" );
					SetStage( this.stageSprite, this.stageLabel, _data.stage );
				}else{
					SetRank( 0 );
					icon.Init( null, asset, null );
					icon.onClickCallback	= null;
					titlePrefab.Init( 0, 0 );
					nameLabel.text			= "---";
					rateLabel.text			= "--";
					guildLabel.text			= "--";
					stageSprite.spriteName	= String.Empty;
					// Passing -1 sends SetStage into its placeholder branch, which blanks the
					// sprite and shows "--".
					SetStage( stageSprite, stageLabel, -1 );
				}
			}
		}
        #endregion

        #region Callbacks
        // アイコン押下コールバック
        private void OnClickIcon( CharacterIconBase icon ){
            // onClick is optional; when it is set, the row itself is passed so the listener can
            // read its data.
            if( this.onClick != null ){
                this.onClick( this );
            }
        }
        #endregion

        #region StageActions
        // ステージ情報一覧
        private static List<string> stageKeys = new List<string>(
            new string[] { "RATE_BTL_STAGE0", "RATE_BTL_STAGE1", "RATE_BTL_STAGE2", "RATE_BTL_STAGE3", "RATE_BTL_STAGE4", "RATE_BTL_STAGE5", "RATE_BTL_STAGE6", "RATE_BTL_STAGE7" }
        );

        // ステージ情報取得
        public static string GetStage( int stage ){
            // A stage past the end of the key list returns an empty string. For example, stage 8
            // gives an empty label while the sprite name is still "stage_8".
            if( stage < RankItem.stageKeys.Count ){
                return Localization.Get( RankItem.stageKeys[stage] );
            }else{
                return String.Empty;
            }
        }

        // ステージ用スプライト名取得
        public static string GetStageSpriteName( int stage ){
            // Stage 3 gives "stage_3".
            return "stage_" + stage.ToString();
        }

        // ステージ情報セット
        public static void SetStage( UISprite stageSprite, UILabel stageLabel, int stage ){
            // A negative stage means no stage and shows placeholders.
            if( stage >= 0 ){
                stageSprite.spriteName	= GetStageSpriteName( stage );
                stageLabel.text			= GetStage( stage );
            }else{
                stageSprite.spriteName	= String.Empty;
                stageLabel.text			= "--";
            }
        }
        #endregion

        #region Methods
        // 順位セット
        private void SetRank( int rank ){
            // Ranks 1 to 3 get their own badge sprite with no text, and 0 clears both. Any other
            // value, for example 12, uses the generic badge with "12" as its label.
            switch( rank ){
                case 0:
                    this.rankSprite.spriteName	= String.Empty;
			        this.rankLabel.text			= String.Empty;
                    break;
                case 1:
                    this.rankSprite.spriteName	= "ranking_batch_a";
			        this.rankLabel.text			= String.Empty;
                    break;
                case 2:
                    this.rankSprite.spriteName	= "ranking_batch_b";
			        this.rankLabel.text			= String.Empty;
                    break;
                case 3:
                    this.rankSprite.spriteName	= "ranking_batch_c";
			        this.rankLabel.text			= String.Empty;
                    break;
                default:
                    this.rankSprite.spriteName	= "ranking_batch_d";
			        this.rankLabel.text			= rank.ToString();
                    break;
            }
        }
        #endregion
	}
}
