/*
 * Drives a tournament battle result screen in two phases. Show resets the screen, queues the win
 * or lose background, navigator assets and character icons on the shared loader, and starts
 * loading. OnLoadAssets then copies points, navigator exp and per-character exp either from the
 * BootParam or, when none was given, from random debug values, fills the point and exp panels, and
 * starts the background effect. The Animator is then paced by public hooks that set its speed to 0
 * to wait (tap prompt, gran count-up, exp bars) and back to 1 to continue. Exp bars advance one
 * level per tween, and finCount tracks how many items are done.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Tournament
{
	public class BattleResult : MonoBehaviour
	{
		/// <summary>
		/// One entry per party slot, indexed in step with partyData.charas and the CharExp list. In
		/// the debug path its count also sets how many fake CharExp entries are made.
		/// </summary>
		[SerializeField] private List<ColosseumExpItem> expItems = new List<ColosseumExpItem>();
		/// <summary>
		/// Every object here is deactivated at the start of each Show call.
		/// </summary>
		[SerializeField] private List<GameObject> objects = new List<GameObject>();

		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private TournamentBattlePlay battlePlay;
		[SerializeField] private Animator animator;
		[SerializeField] private UITexture bgTexture;
		[SerializeField] private UISprite tapNext;
		[SerializeField] private GameObject itemPrefab;
		[SerializeField] private GameObject headerPanel;
		[SerializeField] private GameObject pointPanel;
		[SerializeField] private GameObject expPanel;
		[SerializeField] private SpineUtility spineEffect;
		[SerializeField] private ColosseumNavi naviChar;

		[SerializeField] private UITable resultTable;
		[SerializeField] private UILabel totlaPoint;
        [SerializeField] private PointInfo pointInfo;
		[SerializeField] private ColosseumEntryVSUser enemyInfo;
		[SerializeField] private ExpInfo expInfo;

		private BattleData.BattleDirection direction;
		private BattlePartyData partyData;
		private BattleData.UserInfo enemyData;
		/// <summary>
		/// Number of expItems whose exp animation has ended. It is reset in OnExpProgressStart, and
		/// reaching expItems.Count resumes the Animator.
		/// </summary>
		private int finCount;
		private CharacterIconAsset charAsset;
		/// <summary>
		/// True while exp bars are tweening. OnClick reads it to decide whether a tap skips the
		/// bars.
		/// </summary>
		private bool expAnimation;
		/// <summary>
		/// Base name of the background Spine animation, such as "win04" or "lose01". "_loop" is
		/// appended when it is played.
		/// </summary>
		private string effectAnimName;
		/// <summary>
		/// A null value selects the debug path in OnLoadAssets, which replaces it with a generated
		/// BootParam.
		/// </summary>
		private BootParam bootParam;

		public delegate void OnDoneCallback ();

		public OnDoneCallback onDone;

		/// <summary>
		/// The Animator is disabled here and only re-enabled by StartAnimation, which OnLoadAssets
		/// schedules. Speed is reset to 1 because a previous showing may have left it at 0 from a
		/// tap wait or exp progress. This method only queues and starts loading; the panels are
		/// filled in OnLoadAssets.
		/// </summary>
		public void Show ( BootParam bootParam, OnDoneCallback callback, Texture2D bgTex )
		{
			this.animator.enabled = false;
			this.animator.speed = 1f;
			this.bootParam = bootParam;
			this.onDone = callback;

			this.bgTexture.mainTexture = bgTex;

			foreach ( GameObject obj in this.objects )
			{
				obj.SetActive ( false );
			}

			loader.Clear ();
			
            // Created once and reused by later Show calls, tied to the same loader.
            if ( this.charAsset == null )
            {
                this.charAsset = new CharacterIconAsset(loader);
            }

			if ( bootParam != null )
			{
				direction = bootParam.direction;
                partyData = bootParam.party;
                enemyData = bootParam.enemyInfo;

				// Only the background for the actual outcome is queued. OnLoadAssets later loads
				// the same path through SpineUtility.
				loader.Add ( bootParam.win ? "battle/result/win_2" : "battle/result/lose_2" );

                naviChar.AddAssets(loader, bootParam.navi_id);
			}
			else
			{
				direction = null;
				partyData = null;
				enemyData = null;

				// Both backgrounds are queued because the debug outcome is only picked at random
				// later, in OnLoadAssets.
				loader.Add ( "battle/result/win_2" );
				loader.Add ( "battle/result/lose_2" );

                naviChar.AddAssets(loader, 1);
			}

			if ( partyData != null )
                {
                    foreach (BattleCharaData battleChar in partyData.charas)
                    {
                        // A mid of 0 marks an empty slot, so no icon is requested. OnLoadAssets
                        // applies the same test when initialising icons.
                        if (battleChar.mid != 0)
                        {
                            this.charAsset.AddLoadMasterId(battleChar.mid);
                        }
                    }
                }
                if (enemyData != null)
                {
                    if ( enemyData.leader_data.mid != 0 )
                    {
                        this.charAsset.AddLoadMasterId(enemyData.leader_data.mid);
                    }
                }

			loader.Load ( true );
		}

		/// <summary>
		/// Before and after level and exp of one character, later copied into the matching
		/// ColosseumExpItem.
		/// </summary>
		public class CharExp
		{
			public int max_level;
			public int prev_level;
			public long prev_exp;
			public long prev_exp_max;
			public int next_level;
			public long next_exp;
			public long next_exp_max;
		}

		/// <summary>
		/// Input for one result display. resultType is formatted as two digits into the win effect
		/// name, for example 4 gives "win04".
		/// </summary>
		public class BootParam
		{
			public bool win;

            public int resultType;
            public int navi_id;
            public BattleData.BattleDirection direction;
            public BattleData.UserInfo enemyInfo;
            public BattlePartyData party;

            public TournamentInfoData result;
            public UserResultInfoData userInfo;
            public List<CharResultInfoData> charaInfos;
		}

        [Serializable]
        private class PointInfo
        {
            public GameObject winPanel;
            public UILabel winLabel;
            public UILabel winPt;
            public UILabel remainPt;
            public UILabel hpPt;
            public UILabel turnPt;
            public UISprite round;
            public UILabel rank;
            public UILabel point;
        }

        [Serializable]
		private class ExpInfo
		{
            public TweenProgressText gran;
            public UILabel rank;
            public UILabel nextExp;
			public TweenProgressValue exp;
			public UILabel getExp;
			[HideInInspector]public int get_money;
			[HideInInspector]public int get_exp;
		}

		/// <summary>
		/// All values are first collected into locals from either source, so the panel-filling code
		/// below is shared by the real and debug paths.
		/// </summary>
		public void OnLoadAssets ()
		{
			string areaName = string.Empty;
			string roundName = string.Empty;
            RESULTTYPE resultType;
			int totalPoint = 0;
			int resultPoint = 0;
			int remainPoint = 0;
			int hitPoint = 0;
			int turnPoint = 0;
			ENTRYTYPE entryType = ENTRYTYPE.ENTRY;
			int rank = 0;
			int point = 0;
			int get_gran = 0;
			int get_exp = 0;

			int max_level = 0;
			int nav_prev_level = 0;
			long nav_prev_exp = 0;
			long nav_prev_exp_max = 0;
			int nav_next_level = 0;
			long nav_next_exp = 0;
			long nav_next_exp_max = 0;
			List<CharExp> listExp = new List<CharExp>();

			if ( bootParam != null )
			{
				// Only bootParam itself is null-checked here, so userInfo, result and charaInfos
				// must all be set.
				get_gran = bootParam.userInfo.money;
				get_exp = bootParam.userInfo.exp;

				areaName = bootParam.result.area_name;
				roundName = bootParam.result.GetRound();

				totalPoint = bootParam.result.total_pt;

				resultType = (RESULTTYPE)bootParam.result.res;

				resultPoint = bootParam.result.result_pt;
				remainPoint = bootParam.result.live_pt;
				hitPoint = bootParam.result.hp_pt;
				turnPoint = bootParam.result.turn_pt;
				entryType = (ENTRYTYPE)bootParam.result.type;
				rank = bootParam.result.rank;
				point = bootParam.result.get_pt;

				nav_prev_level = bootParam.userInfo.prev_level;
				nav_prev_exp = bootParam.userInfo.prev_exp;
				nav_prev_exp_max = bootParam.userInfo.prev_exp_max;

				nav_next_level = bootParam.userInfo.next_level;
				nav_next_exp = bootParam.userInfo.next_exp;
				nav_next_exp_max = bootParam.userInfo.next_exp_max;

				foreach ( var charaInfo in bootParam.charaInfos )
				{

					CharExp exp = new CharExp ();
					exp.max_level = charaInfo.max_level;
					exp.prev_level = charaInfo.prev_level;
					exp.prev_exp = charaInfo.prev_exp;
					exp.prev_exp_max = charaInfo.prev_exp_max;
					exp.next_level = charaInfo.next_level;
					exp.next_exp = charaInfo.next_exp;
					exp.next_exp_max = charaInfo.next_exp_max;

					listExp.Add ( exp );
                }
			}
			else
			{
				// debug
				bootParam = new BootParam ();
				// The generated object is stored in the field so the bootParam.win checks below
				// work. direction, party and enemyInfo stay null, so replay and icon setup are
				// skipped.
				bootParam.win = UnityEngine.Random.Range ( 0.0f, 1.0f ) > 0.5f;
				bootParam.resultType = 4;

				areaName = "西東京";
				roundName = "1次予選";

				get_gran = 12345;
				get_exp = 1234;

				totalPoint = UnityEngine.Random.Range ( 0, 99999999 );

				resultType = ( RESULTTYPE ) UnityEngine.Random.Range ( ( int ) RESULTTYPE.WIN, ( int ) RESULTTYPE.EXCELENT );

				resultPoint = UnityEngine.Random.Range ( 0, 1000 );
				remainPoint = UnityEngine.Random.Range ( 0, 1000 );
				hitPoint = UnityEngine.Random.Range ( 0, 1000 );
				turnPoint = UnityEngine.Random.Range ( 0, 1000 );
				// The +1 makes DECIDE reachable, because the integer overload of Random.Range
				// excludes its upper bound.
				entryType = ( ENTRYTYPE ) UnityEngine.Random.Range ( ( int ) ENTRYTYPE.ENTRY, ( int ) ENTRYTYPE.DECIDE + 1 );

				rank = UnityEngine.Random.Range ( 0, 1000 );
				point = UnityEngine.Random.Range ( 0, 1000 );

				nav_prev_level = 10;
				nav_prev_exp_max = 1000;
				// The long maximum makes this resolve to the float overload of Random.Range, and
				// the cast then truncates the result.
				nav_prev_exp = ( long ) UnityEngine.Random.Range ( 0, nav_prev_exp_max );

				nav_next_level = UnityEngine.Random.Range ( 11, 20 );
				nav_next_exp_max = 1000;
				nav_next_exp = ( long ) UnityEngine.Random.Range ( 0, nav_next_exp_max );

				listExp.Clear ();

				// One fake entry per exp item, so every slot has something to animate.
				foreach ( var item in expItems )
				{
					CharExp exp = new CharExp ();
					exp.max_level = 10;
					exp.prev_level = 1;
					exp.prev_exp_max = 1000;
					exp.prev_exp = ( long ) UnityEngine.Random.Range ( 0, exp.prev_exp_max );
					exp.next_level = UnityEngine.Random.Range ( 2, 10 );
					exp.next_exp_max = 1000;
					exp.next_exp = ( long ) UnityEngine.Random.Range ( 0, exp.next_exp_max );

					listExp.Add ( exp );
				}
			}

			this.gameObject.SetActive ( true );
			this.headerPanel.SetActive ( true );
			this.pointPanel.SetActive ( true );
			this.expPanel.SetActive ( false );
			
			// Groups thousands, for example 1234567 becomes "1,234,567pt".
			totlaPoint.text = string.Format ( "{0:#,0}pt", totalPoint );

			// The win row appears only for a win with a positive resultPoint and a WIN or EXCELENT
			// type. A win with resultPoint 0 hides it.
			if ( bootParam.win && resultPoint > 0 &&
				( resultType == RESULTTYPE.WIN || resultType == RESULTTYPE.EXCELENT ) )
			{
                this.pointInfo.winPanel.SetActive(true);

                if ( resultType == RESULTTYPE.EXCELENT )
                {
                    pointInfo.winLabel.text = Localization.Get("CMN_PERFECT_WIN");
                }
                else
                {
                    pointInfo.winLabel.text = Localization.Get("CMN_WIN");
                }
                this.pointInfo.winPt.text = String.Format("+{0}", resultPoint);
			}
			else
			{
				this.pointInfo.winPanel.SetActive ( false );
            }
            this.pointInfo.remainPt.text = String.Format("+{0}", remainPoint);
            this.pointInfo.hpPt.text = String.Format("+{0}", hitPoint);
            // A value of -1 or lower is printed with its own minus sign, for example -5 gives
            // "-5", while 12 gives "+12".
            this.pointInfo.turnPt.text = String.Format(turnPoint <= -1 ? "{0}" : "+{0}", turnPoint);

            // Runs after winPanel is toggled, so the table lays out only its currently active
            // rows.
            this.resultTable.Reposition();

            // ENTRY and any value not listed fall back to the first-round sprite.
            switch (entryType)
            {
                case ENTRYTYPE.SECONDROUND:
                    pointInfo.round.spriteName = "tournament_text_round_2";
                    break;
                case ENTRYTYPE.CONSOLATION:
                    pointInfo.round.spriteName = "tournament_text_repechage";
                    break;
                case ENTRYTYPE.FINALROUND:
                    pointInfo.round.spriteName = "tournament_text_final";
                    break;
                case ENTRYTYPE.DECIDE:
                    pointInfo.round.spriteName = "tournament_text_rank";
                    break;
                default:
                    pointInfo.round.spriteName = "tournament_text_round_1";
                    break;
            }
            // The sprite name changes per round, so the sprite is resized to the new sprite's
            // native size.
            pointInfo.round.MakePixelPerfect();
            this.pointInfo.rank.text = rank.ToString();
            this.pointInfo.point.text = point.ToString();

			// The gran counter starts at 0. OnAnimationFinished later tweens it up to get_money.
			this.expInfo.gran.value = 0;

			this.expInfo.rank.text = String.Format ( "{0}", nav_next_level );

			// Shows the navigator's final fill. For example, 250 of 1000 gives a bar of 0.25 and a
			// label of 750.
			this.expInfo.exp.value = ( float ) nav_next_exp / ( float ) nav_next_exp_max;
            this.expInfo.nextExp.text = ( nav_next_exp_max - nav_next_exp ).ToString();

			// A gain of zero or less leaves the label blank instead of showing "+0".
			this.expInfo.getExp.text = get_exp <= 0 ? String.Empty : String.Format ( "+{0}", get_exp );
			this.expInfo.get_exp = get_exp;
			this.expInfo.get_money = get_gran;


				// Both of these are null in the debug path, so the enemy and party icons are left
				// untouched.
				if ( this.enemyData != null )
				{
					this.enemyInfo.Init ( this.charAsset, enemyData );
				}

				if ( this.partyData != null )
				{
					for ( int ii = 0; ii < this.expItems.Count; ii++ )
                    {
                        var item = this.expItems[ii];
                        // Items are reused across showings, so the detail mode and collider are
                        // reset first. Colliders stay off until OnAnimationFinished turns them on
                        // for icons that have a charaID.
                        item.icon.detail = CharacterIconBase.DETAIL.NONE;
                        item.icon.enbableCollider = false;
						if ( ii < this.partyData.charas.Count && this.partyData.charas[ii].mid != 0 )
                        {
                            item.icon.Init(this.partyData.charas[ii], this.charAsset);
							if (!String.IsNullOrEmpty(this.partyData.charas[ii].cid))
                            {
                                item.icon.detail = CharacterIconBase.DETAIL.TAP;
                                item.icon.userID = "0";
                                item.icon.charaID = this.partyData.charas[ii].cid;
                                item.icon.enbableCollider = false;
                            }
                        }
                        else
                        {
                            // Slots past the party size, or with mid 0, are initialised as empty
                            // icons.
                            item.icon.Init(null, this.charAsset);
                        }
					}
				}

			// Items beyond listExp keep their values from before. cur_level starts equal to
			// prev_level, which is how StartCharaExpProgress recognises its first step.
			for ( int ii = 0; ii < this.expItems.Count; ii++ )
			{
				var item = this.expItems[ii];
				if ( ii < listExp.Count )
				{
					var exp = listExp[ii];

					item.level_max = exp.max_level;
					item.cur_level = exp.prev_level;
					item.prev_level = exp.prev_level;
					item.prev_exp = exp.prev_exp;
					item.prev_exp_max = exp.prev_exp_max;
					item.next_level = exp.next_level;
					item.next_exp = exp.next_exp;
					item.next_exp_max = exp.next_exp_max;
					item.fin = false;
					item.popup = false;

					item.expLabel.gameObject.SetActive ( false );
					item.slider.value = exp.prev_exp_max == 0 ? 0 : Mathf.Clamp01 ( ( float ) exp.prev_exp / ( float ) exp.prev_exp_max );
					item.levelLabel.text = this.GetLevelString ( item.cur_level, item.level_max );
				}
			}

			this.expPanel.transform.localPosition = Vector3.zero;

			string bgFile;
			if ( bootParam.win )
			{
				// The "result" bool and the panel offsets differ between the win and lose layouts.
				// The navigator loads a different asset key for each.
				this.headerPanel.transform.localPosition = new Vector3 ( 0, 300, 0 );
				this.pointPanel.transform.localPosition = new Vector3 ( 0, -640, 0 );
				this.animator.SetBool ( "result", true );

				this.naviChar.LoadAssets(loader, "001");
				bgFile = "battle/result/win_2";

				effectAnimName = "win" + bootParam.resultType.ToString ( "00" );
			}
			else
			{
				this.headerPanel.transform.localPosition = Vector3.zero;
				this.pointPanel.transform.localPosition = Vector3.zero;
				this.animator.SetBool ( "result", false );

                this.naviChar.LoadAssets(loader, "003");
                bgFile = "battle/result/lose_2";

				effectAnimName = "lose01";
			}
            // The navigator is drawn at sorting order 4, above the background effect at 2.
            this.naviChar.spine.sortingOrder = 4;

			SpineUtility.SpineAssetDirect info = new SpineUtility.SpineAssetDirect ( bgFile );
			this.spineEffect.Create ( SpineUtility.Load ( info, loader ) );
			this.spineEffect.SetAnimation ( effectAnimName + "_loop", true );
			this.spineEffect.sortingOrder = 2;
			// The Animator starts 0.2 seconds later, through StartAnimation.
			Invoke("StartAnimation", 0.2f);
        }

        void StartAnimation()
        {
            this.animator.enabled = true;
        }

        public void OnCharaPopup ()
		{
			this.naviChar.PlayPopup ();
		}

		/// <summary>
		/// Freezes the Animator and shows the tap prompt. OnClick resumes playback.
		/// </summary>
		public void OnTapWait ()
		{
			this.animator.speed = 0;
			this.tapNext.gameObject.SetActive ( true );
		}

		/// <summary>
		/// While exp bars run, a tap skips them to their final values. Otherwise a tap resumes only
		/// if the tap prompt is showing, and at any other time it does nothing.
		/// </summary>
		void OnClick ()
		{
			if ( this.expAnimation )
			{
				this.SkipExpProgress ();
				this.expAnimation = false;
			}
			else if ( this.tapNext.gameObject.activeSelf )
			{
				this.animator.speed = 1;
				this.tapNext.gameObject.SetActive ( false );
			}
		}

		/// <summary>
		/// Spawns a "Lv UP!!" label from itemPrefab under the given parent. The default size is 24;
		/// StartCharaExpProgress passes 20.
		/// </summary>
		private void CreatePopupLabel ( Transform parent, int size = 24 )
		{
			GameObject item = GameObject.Instantiate ( this.itemPrefab );

			item.transform.parent = parent;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			PopupLabel popup = item.GetComponent<PopupLabel> ();

			popup.delay = 0;
			popup.label.text = "Lv UP!!";
			popup.label.fontSize = size;

			item.SetActive ( true );
		}

		/// <summary>
		/// Pauses the Animator and tries to start the first step for every item. Items with nothing
		/// to play are counted at once, so if nobody gained anything the Animator resumes straight
		/// away.
		/// </summary>
		public void OnExpProgressStart ()
		{
			this.animator.speed = 0;
			this.expAnimation = true;
			this.finCount = 0;

			foreach ( var item in this.expItems )
			{
				this.CheckFinished ( item );
			}

			if ( this.finCount >= this.expItems.Count )
			{
				this.expAnimation = false;
				this.animator.speed = 1;
			}
		}

		/// <summary>
		/// Takes the item whose tween ended, then either starts its next step or counts it as
		/// finished. The Animator resumes once all items are counted.
		/// </summary>
		public void OnExpProgressFinished ( ColosseumExpItem item )
		{
			this.CheckFinished ( item );

			if ( this.finCount >= this.expItems.Count )
			{
				this.expAnimation = false;
				this.animator.speed = 1;
			}
		}

		/// <summary>
		/// Advances one item by one step and returns true only if a tween started. Example: prev
		/// level 3 at 400/1000, next level 5 at 200/1000. Call 1 moves to level 4 and fills 0.4 to
		/// 1 in 0.68s. Call 2 shows a popup, moves to level 5 and fills 0 to 1. Call 3 shows a
		/// popup, sets fin and fills 0 to 0.2 in 0.36s. Call 4 returns false.
		/// </summary>
		private bool StartCharaExpProgress ( ColosseumExpItem item )
		{
			if ( item.fin )
			{
				return false;
			}

			// The popup flag is set by a level-up step, so the label appears on the following
			// call, once the bar has filled.
			if ( item.popup )
			{
				this.CreatePopupLabel ( item.container.transform, 20 );
				item.popup = false;
			}

			// Zeroing from and to means any branch that sets nothing leaves them equal and falls
			// through to the no-tween path.
			item.slider.from = 0;
			item.slider.to = 0;

			if ( item.prev_level < item.next_level )
			{
				if ( item.cur_level == item.prev_level )
				{
					// 再生開始レベルから
					item.cur_level++;
					item.popup = true;
					item.slider.from = Mathf.Clamp01 ( ( float ) item.prev_exp / ( float ) item.prev_exp_max );
					item.slider.to = 1;
					item.slider.duration = Mathf.Lerp ( 0.2f, 1, Mathf.Clamp01 ( item.slider.to - item.slider.from ) );
				}
				else if ( item.cur_level < item.next_level )
				{
					item.cur_level++;
					item.popup = true;
					item.slider.from = 0;
					item.slider.to = 1;
					item.slider.duration = 1f;
				}
				else if ( item.next_exp_max > 0 && item.next_exp < item.next_exp_max )
				{
					// レベルアップしない終了レベルから
					item.fin = true;
					item.slider.from = 0;
					item.slider.to = Mathf.Clamp01 ( ( float ) item.next_exp / ( float ) item.next_exp_max );
					item.slider.duration = Mathf.Lerp ( 0.2f, 1, Mathf.Clamp01 ( item.slider.to - item.slider.from ) );
				}
			}
			// 未指定で何もしない (ダミー) は、終了レベルから
			else if ( item.next_exp_max > 0 && item.next_exp < item.next_exp_max )
			{
				item.fin = true;
				item.slider.from = Mathf.Clamp01 ( ( float ) item.prev_exp / ( float ) item.prev_exp_max );
				item.slider.to = Mathf.Clamp01 ( ( float ) item.next_exp / ( float ) item.next_exp_max );
				item.slider.duration = Mathf.Lerp ( 0.2f, 1, Mathf.Clamp01 ( item.slider.to - item.slider.from ) );
			}

			// Equal ends mean nothing to animate. The bar is set directly and false is returned,
			// so CheckFinished counts the item.
			if ( item.slider.from != item.slider.to )
			{
				item.slider.ResetToBeginning ();
				item.slider.PlayForward ();
				return true;
			}
			else
			{
				item.slider.value = item.slider.from;
				return false;
			}
		}

		private string GetLevelString ( int cur, int max )
		{
			return String.Format ( "Lv{0}/{1}", cur, max );
		}

		/// <summary>
		/// The label is refreshed before each step, so it shows the level reached by the previous
		/// step.
		/// </summary>
		private void CheckFinished ( ColosseumExpItem item )
		{
			item.levelLabel.text = this.GetLevelString ( item.cur_level, item.level_max );

			if ( !this.StartCharaExpProgress ( item ) )
			{
				// Characters already at their level cap get no remaining-exp label. The clamp
				// keeps the shown value at 0 or more.
				if ( item.next_level < item.level_max )
				{
					item.expLabel.gameObject.SetActive ( true );
					item.expLabel.text = Mathf.Clamp ( ( float ) ( item.next_exp_max - item.next_exp ), 0, Int32.MaxValue ).ToString ();
				}

				this.finCount++;
			}
		}

		/// <summary>
		/// Jumps every bar to its final level and fill, and disables the sliders so running tweens
		/// stop writing to them. The Animator then resumes directly, without updating finCount.
		/// </summary>
		private void SkipExpProgress ()
		{
			foreach ( var item in this.expItems )
			{
				item.levelLabel.text = this.GetLevelString ( item.next_level, item.level_max );
				item.slider.value = item.next_exp_max == 0 ? 0 : Mathf.Clamp01 ( ( float ) item.next_exp / ( float ) item.next_exp_max );
				item.slider.enabled = false;

				if ( item.next_level < item.level_max )
				{
					item.expLabel.gameObject.SetActive ( true );
					item.expLabel.text = Mathf.Clamp ( ( float ) ( item.next_exp_max - item.next_exp ), 0, Int32.MaxValue ).ToString ();
				}
			}

			this.animator.speed = 1;
		}

		/// <summary>
		/// Enables taps on icons that have a charaID. It then counts gran up over 0.5s, or goes
		/// straight to exp progress when no gran was earned.
		/// </summary>
		public void OnAnimationFinished ()
		{
			for ( int ii = 0; ii < this.expItems.Count; ii++ )
			{
                var item = this.expItems[ii];
				if ( !String.IsNullOrEmpty ( item.icon.charaID ) )
                {
					item.icon.enbableCollider = true;
				}
			}

			if ( this.expInfo.get_money > 0 )
			{
				this.expInfo.gran.SetValue ( this.expInfo.get_money, 0.5f );
			}
			else
			{
				this.OnGranAnimationFinished ();
			}
		}

		public void OnGranAnimationFinished ()
		{
			this.OnExpProgressStart ();
		}

		/// <summary>
		/// Replays the battle only when battle data exists, so there is no replay in the debug
		/// path. The screen is hidden until OnBattleFinished shows it again.
		/// </summary>
		public void OnClickReplay ()
		{
			if ( direction != null )
			{
				gameObject.SetActive( false );
				battlePlay.Play(direction, OnBattleFinished);
			}
		}

		public void OnClickDone ()
		{
			if ( this.onDone != null )
			{
				this.onDone ();
			}
		}

		public void Hide ()
		{
			this.gameObject.SetActive ( false );
		}

		/// <summary>
		/// Restarts the Animator from time 0 of the "Idle" state after a replay.
		/// </summary>
		public void OnBattleFinished ()
		{
			gameObject.SetActive (true);
			this.animator.Play("Idle", -1, 0.0f);
		}
    }
}
