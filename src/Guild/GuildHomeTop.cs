/*
 * Drives the guild home top screen: header info, master notice, daily gift chest, unread counters
 * and a row of animated member characters. AddAsset stores the loaders and home data, queues
 * character assets for the master and a random subset of home members, and fills the labels. Once
 * those assets are loaded, OnLoadAsset binds each character slot. Update then staggers the
 * members' entrance and afterwards plays random motions. The daily gift flow runs from
 * OnClickDailyGift through a server request and an asset load to the gift popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ProtocolService;

namespace Guild 
{
	//========================================
	//		ギルドホーム画面（トップ）
	//========================================
	public class GuildHomeTop : MonoBehaviour
	{
		//----------------------------------------
		//	PROPERTY
		//----------------------------------------
		[SerializeField]
		private GuildHomeDailyGiftPopup dailyGiftPopup;

		[SerializeField]
		private GuildHomeChatRoom chatRoom;

		[SerializeField]
		private UILabel guildName;

		[SerializeField]
		private UILabel guildRank;

		[SerializeField]
		private UISlider guildExpGaugeBar;

		[SerializeField]
		private UILabel guildNextLvExp;

		[SerializeField]
		private GameObject guildmasterNotice;

		[SerializeField]
		private UILabel guildMasterName;

		[SerializeField]
		private UILabel noticeText;
		
		[SerializeField]
		private UILabel noticeTime;

		[SerializeField]
		private GameObject openTreasure;

		[SerializeField]
		private GameObject closeTreasure;

		[SerializeField]
		private NoticeNumPrefab menuApplyNoticeNumPrefab;

		[SerializeField]
		private GuildCharacter guildMaster;

		[SerializeField]
		private List<GuildCharacter> members = new List<GuildCharacter>();

		[SerializeField]
		private UITable messageTable;

		[SerializeField]
		private GameObject messagePrefab;

		[SerializeField]
		private NoticeNumPrefab messageNoticeNumPrefab;

		/// <summary>
		/// Accumulates frame time. During the entrance it decides when each member may start;
		/// afterwards it is reset after each random motion.
		/// </summary>
		private float fElapsed = 0;
		private int iMemberIndex = 0;
		/// <summary>
		/// False while members are still making their entrance; set once every used slot has been
		/// started.
		/// </summary>
		private bool bApper = false;
		private List<GuildData.GuildMember> 	showMembers = new List<GuildData.GuildMember>();

		private BonusData.Loaders loaders;
		private GuildData.GuildHomeData homeData;

		void Update ()
		{
			int count = showMembers.Count();
			if (0 >= count)
			{
				return;
			}

			float delta = Time.deltaTime;
			int length = members.Count();
			// usecount is the smaller of the member count and the slot count; for example, 5
			// members and 8 slots animate slots 0 to 4.
			int usecount = length;
			if( count < length )
			{
				usecount = count;
			}
			fElapsed += delta;

			if( bApper == false )
			{
				int i=0;
				for( i=0 ; i<usecount ; i++ )
				{
					// Slot i may start once 0.5 s × i has passed, so at an fElapsed of 1.2 slots
					// 0, 1 and 2 qualify.
					if( fElapsed >= 0.5f*i && members[i].IsWait() == true )
					{
						members[i].SetMotion( CHRANIM.RUN , true );
						members[i].SetState( GuildCharacter.GuildCharaState.APPER );
					}
					// スタック出来ない位置になったらループ脱出
					if( members[i].IsWait() == true )
					{
						break;
					}
				}
				// i only reaches usecount when the loop ran to the end without breaking.
				if( i == usecount )
				{
					bApper = true;
				}
			}
			else
			{
				if( fElapsed > 3f )
				{
					// The integer overload of Random.Range excludes its upper bound, so index
					// stays inside the used slots.
					int index = UnityEngine.Random.Range( 0, usecount );
					members[index].SetRandomMotion();
					fElapsed = 0f;
				}
			}
		}

		public void UpdateInfo()
		{
			if( homeData != null )
			{
				guildName.text = homeData.guildName;
				guildRank.text = homeData.guildRank.ToString();
				// The gauge is exp divided by exp plus the remaining amount; 30 and 70 give 0.3. A
				// zero sum shows an empty gauge instead of dividing by zero.
				if( homeData.guildExp+homeData.guildExpToNeedNextLv > 0 )
				{
					guildExpGaugeBar.value = (float)homeData.guildExp / (float)(homeData.guildExp+homeData.guildExpToNeedNextLv);
				}
				else
				{
					guildExpGaugeBar.value = 0f;
				}
				guildNextLvExp.text = Localization.Format( "GLD_NEXT_LEVEL_FORMAT" , homeData.guildExpToNeedNextLv );
				guildMasterName.text = homeData.GetGuildMasterName();
				noticeText.text = homeData.GetGuildMessage();
				noticeTime.text = homeData.GetGuildMessageTime();
				if( string.IsNullOrEmpty(homeData.GetGuildMessage()) )
				{
					guildmasterNotice.SetActive( false );
				}
				else
				{
					guildmasterNotice.SetActive( true );
				}

				switch( homeData.GetDailyGiftStatus() )
				{
				case 1:			// 未開封
					openTreasure.SetActive( false );
					closeTreasure.SetActive( true );
					break;
				case 2:			// 開封済
					openTreasure.SetActive( true );
					closeTreasure.SetActive( false );
					break;
				default:		// 配信無し
					openTreasure.SetActive( false );
					closeTreasure.SetActive( false );
					break;
				}
				//申請者数通知
				menuApplyNoticeNumPrefab.Init( homeData.GetApplyCount() );
				//メッセージ未読
				messageNoticeNumPrefab.Init( homeData.chatCount );
			}
		}

		public void AddAsset( BonusData.Loaders loaders, GuildData.GuildHomeData homeData )
		{
			this.loaders = loaders;
			this.homeData = homeData;
			
			loaders.loader.Add( "char/" + homeData.guildMasterFavMid );

			// Ordering by fresh GUIDs shuffles the members, so each call may pick a different
			// subset of at most members.Count.
			showMembers =
				homeData.homeMembers
					.OrderBy(i => System.Guid.NewGuid())
					.Take(members.Count)
					.ToList();

			for (var i = 0; i < members.Count; i++) {
				if (i < showMembers.Count) {
					loaders.loader.Add("char/" + showMembers[i].mid);
				}
			}
			
			UpdateInfo();
		}

		public void OnLoadAsset( BonusData.Loaders loaders, GuildData.GuildHomeData homeData )
		{
			guildMaster.Init( loaders.loader , homeData.guildMasterFavMid, 0, 0, false, homeData.GetGuildMasterName(), homeData.guildMasterUID );
			guildMaster.SetMotion( CHRANIM.WAIT , true );


			// Resetting bApper makes Update replay the staggered entrance.
			bApper = false;
			iMemberIndex = 0;
			var count = showMembers.Count();
			foreach( var chara in members )
			{
				var enabled = false;
				if (iMemberIndex < count) {
					var data = showMembers[iMemberIndex];
					// The fifth argument tells each character whether there are more members than
					// slots.
					chara.Init( loaders.loader , data.mid , iMemberIndex + 1, iMemberIndex, count > members.Count(), data.name, data.uid );
					chara.SetMotion( CHRANIM.WAIT , true );
					chara.SetState( GuildCharacter.GuildCharaState.NONE );

					chara.SetCoordX();
					chara.SetDispCoordX();					
					data.isInHomeTop = true;
					enabled = true;
				}
				iMemberIndex++;
				// Slots beyond the shown members are deactivated.
				chara.gameObject.SetActive(enabled);
			}
			iMemberIndex = members.Count();
			messageTable.Reposition();
		}

		// デイリーギフト
		public void OnClickDailyGift()
		{
			bool sendFlag = false;
			bool popupFlag = false;

			// Status 2 with no stored gift list asks the server again so the list can be fetched.
			// Status 2 with a list just reopens the popup without the first-receive flag.
			switch( homeData.GetDailyGiftStatus() )
			{
			case 1:			// 開封前
				sendFlag = true;
				popupFlag = false;
				break;
			case 2:			// 開封済
				if( homeData.dailyGifts == null || homeData.dailyGifts.Count() <= 0 )
				{
					sendFlag = true;
					popupFlag = false;
				}
				else
				{
					sendFlag = false;
					popupFlag = true;
				}
				break;
			default:		// 配信無し
				sendFlag = false;
				popupFlag = false;
				break;
			}
			
			if( sendFlag )
			{
				// 再送信
				DefaultService request = new DefaultService();
				request.url = "guild/receivegift/";
				request.onRecieveResponse += OnReceiveDailyGift;
				request.isLoading = false;
				ProtocolManager.Request( request );
				MonoSingleton<SceneManager>.instance.ShowLoading( true , Loading.TYPE.CONNECT );
			}
			else if( popupFlag )
			{
				dailyGiftPopup.Show( loaders, homeData, false );
			}
		}

		public void OnReceiveDailyGift( ProtocolService.ProtocolServiceBase service )
		{
			MonoSingleton<SceneManager>.instance.HideLoading();
			var res = service.responseObject.param;

			int status = 0;
			if( res.ContainsKey( "status" ) )
			{
				status = int.Parse( res["status"].ToString() );
			}
			if( status != 0 )
			{
				MonoSingleton<SceneManager>.instance.ChangeScene( SceneId.GuildEntry );
			}
			else
			{
				// Stays -1 when recvstatus is absent, which falls to the default branch and hides
				// both chests.
				int recvStatus = -1;
				if( res.ContainsKey( "recvstatus" ) )
				{
					recvStatus = int.Parse( res["recvstatus"].ToString() );
				}

				switch( recvStatus )
				{
				case 0:
					closeTreasure.SetActive( false );
					openTreasure.SetActive( true );
					homeData.SetDailyGiftStatus(2);
					homeData.SetDailyGift(loaders, res);
					homeData.SetDailyGiftList(loaders, res);
					// Set replaces any earlier onLoad handler, so only this outcome's handler runs
					// after the load. This branch also queues the first bonus asset and opens the
					// popup with its flag true.
					EventDelegate.Set( loaders.loader.onLoad , OnLoadGiftAsset );
					loaders.loader.Add( "quest/result/first_bonus" );
					loaders.loader.Load();
					break;

				case 1:
					closeTreasure.SetActive( false );
					openTreasure.SetActive( true );
					homeData.SetDailyGiftStatus(2);
					homeData.SetDailyGiftList(loaders, res);
					// Only the gift list is refreshed here, and the popup opens with the flag
					// false.
					EventDelegate.Set( loaders.loader.onLoad , OnLoadGiftListAsset );
					loaders.loader.Load();
					break;

				case 2:
					closeTreasure.SetActive( false );
					openTreasure.SetActive( false );
					break;
				default:
					closeTreasure.SetActive( false );
					openTreasure.SetActive( false );
					break;
				}
			}
		}

		public void OnLoadGiftAsset()
		{
			dailyGiftPopup.Show( loaders, homeData, true );
		}

		public void OnLoadGiftListAsset()
		{
			dailyGiftPopup.Show( loaders, homeData, false );
		}

		public void OnClickGuildChat()
		{
			if( homeData != null )
			{
				// Opening chat clears the unread counter locally before the room is shown.
				homeData.chatCount = 0;
				messageNoticeNumPrefab.Init( homeData.chatCount );
			}

			chatRoom.Show();
		}

		public void OnPressMember(GuildCharacter member)
		{
			// Characters without a user ID do not open a profile.
			if (!string.IsNullOrEmpty(member.userID)) {
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, member.userID);
			}	
		}
	}
}
