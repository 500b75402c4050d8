/*
 * Runs the stamp chat during a rate battle match. Init stores the room status, registers socket
 * handlers and loads a sound effect; once it has loaded, the component connects and starts with
 * the stamp list collapsed. Incoming stamp messages go to both ready-state viewers. Taps on the
 * recent-stamp row or the scroll list send a stamp, record its use and re-sort the owned stamps by
 * last use. The data setter is where viewers, atlas ids and the sorted stamp list are refreshed,
 * and both Init and UpdateRoomStatus go through it.
 */
using Commons;
using SocketIO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RateBattle
{
	internal class RateBattleChatStamp : MonoBehaviour
	{
		[SerializeField]
		AssetBundleLoader loader;
		[SerializeField]
		List<UIPanel> panels = new List<UIPanel> ();
		[SerializeField]
		ChatApiManager chatManager;
		[SerializeField]
		TweenPosition tween;
		[SerializeField]
		GameObject footerUI;
		[SerializeField]
		UISprite showListButtonSprite;
		[SerializeField]
		UISprite arrowSprite;
		[SerializeField]
		ChatStampSelectButtonContainer latestUseStamps;
		[SerializeField]
		GameObject scrolls;
		[SerializeField]
		UIScrollView scrollView;
		[SerializeField]
		GameObject itemPrefab;
		[SerializeField]
		List<RateBattleStampViewer> viewersOnReady = new List<RateBattleStampViewer> ();

		/// <summary>
		/// The tween moves between these two heights: showing the list goes from -424 up to -156, a
		/// 268-unit move over the 0.1 second duration.
		/// </summary>
		const int hidePosY = -424;
		const int showPosY = -156;
		const float duration = 0.1f;
		const string seAssetName = "se/85";
		const string seFileName = "85";
		bool isShowListNow;
		List<int> stampAtlasAssetIds = new List<int> ();
		List<long> myOwnStampMids = new List<long> ();

		RoomStatus _data;
		RoomStatus data {
			get
			{
				return _data;
			}
			// Atlas ids and owned stamps are replaced only when the new status has entries, so a
			// status with empty lists keeps the earlier ones. Owned stamps are re-sorted by most
			// recent use each time they are replaced.
			set {
				_data = value;
				// XXX: hard coded
				if (value != null)
				{
					viewersOnReady [0].Init (value.mydata.uid,se);
					viewersOnReady [1].Init (value.vsdata.uid, se);
				}

				if (value.stampAtlasAssetIds.Count > 0) {
					this.stampAtlasAssetIds = value.stampAtlasAssetIds;
					this.stampUtility = new ChatStampUtility (loader, value.stampAtlasAssetIds);
				}

				if (value.myOwnStampMids.Count > 0) {
					this.myOwnStampMids = value.myOwnStampMids;
					// 使用頻度順にソートして所持しているスタンプを取得する.
					this.actualUseStampMids =
						ChatStampUtility.GetStampIdsOrderByDescendingUsedTime (myOwnStampMids);
				}
			}
		}
		UIPanel parentPanel;
		IEnumerable<long> actualUseStampMids = Enumerable.Empty<long> ();
		ChatStampUtility stampUtility;

		AudioClip se;

		/// <summary>
		/// Handlers are registered before Connect, and Connect is called only after the sound asset
		/// has loaded. On connect the client emits "rb connected" with its session id, uid and room
		/// id. That room id comes from the data parameter captured here, so later status updates do
		/// not change it.
		/// </summary>
		internal void Init (RoomStatus data, UIPanel parentPanel)
		{
			this.data = data;
			this.parentPanel = parentPanel;
			// roomid, uid in rate battle
			this.chatManager.SetEventCallback ("connect", e => this.chatManager.Emit ("rb connected", new Dictionary<string, string> () {
				{ "sessionid", ProtocolManager.instance.GetSessionId () },
				{ "uid", DataManager.instance.playerData.uid },
				{ "room_id", data.GetRoomId() },
			}));

			this.chatManager.SetEventCallback ("error", 
				e => { });

			this.chatManager.SetEventCallback ("close", 
				e => this.chatManager.Close ());

			this.chatManager.SetEventCallback ("rb connected",
				e => { });

			// Each incoming stamp message goes, with its sender uid and text, to every viewer in
			// viewersOnReady.
			this.chatManager.SetEventCallback ("rb message",
				e => {
				UnityEngine.Debug.Log ("[SocketIO] Message received: " + e.name + " " + e.data);
				var sender_uid = "0";
				e.data.GetField (ref sender_uid, "uid");
				var text = string.Empty;
				e.data.GetField (ref text, "text");
				this.viewersOnReady.ForEach (v => v.ShowStamp (stampUtility, sender_uid, text));
			});

			loader.Add (seAssetName);

			// Clearing the handler first keeps the Load call inside UpdateRoomStatus from running
			// this setup a second time.
			loader.onLoad.Add (new EventDelegate (() => {
				loader.onLoad.Clear ();
				se = loader.LoadObject (seAssetName, seFileName) as AudioClip;
				// Applying the status again gives the viewers the sound effect, which was still
				// unassigned when the setter ran at the start of Init.
				UpdateRoomStatus (data);

				// actualUseStampMids is empty unless the room status carried owned stamps, so Take
				// yields no buttons without them.
				this.latestUseStamps.Init (stampUtility, this.actualUseStampMids.Take (4), this.SendStamp);
				this.chatManager.Connect ();
				// hide list
				this.ChangeHideListMode ();
			}));

			loader.Load (true);
		}

		/// <summary>
		/// The mode change must set the tween's from and to before ResetToBeginning, so the
		/// animation starts from the new origin.
		/// </summary>
		public void OnTapShowListButton ()
		{
			if (this.isShowListNow) {
				this.ChangeHideListMode ();
			} else {
				this.ChangeShowListMode ();
			}
			this.tween.enabled = true;
			this.tween.duration = duration;
			this.tween.ResetToBeginning ();
			this.tween.PlayForward ();
		}

		void ChangeHideListMode ()
		{
			this.showListButtonSprite.spriteName = "stamp_btn_off";
			this.arrowSprite.spriteName = "common_stamp_arrow_up";
			this.isShowListNow = false;
			this.tween.from = new Vector2 (0, showPosY);
			this.tween.to = new Vector2 (0, hidePosY);
			this.latestUseStamps.gameObject.SetActive (true);
			this.scrolls.SetActive (false);     
		}

		void ChangeShowListMode ()
		{
			this.showListButtonSprite.spriteName = "stamp_btn_on";
			this.arrowSprite.spriteName = "common_stamp_arrow_down";
			this.isShowListNow = true;
			this.tween.from = new Vector2 (0, hidePosY);
			this.tween.to = new Vector2 (0, showPosY);
			this.latestUseStamps.gameObject.SetActive (false);
			this.scrolls.SetActive (true);
			// Each scroll row holds four stamps, so ten owned stamps give rows of four, four and
			// two.
			ScrollViewUtility.SetScrollView<IEnumerable<long>> (
				this.scrollView, this.itemPrefab, this.actualUseStampMids.Chunk (4).ToList<IEnumerable<long>> (), this.OnInitializeItem);
		}

		/// <summary>
		/// Builds row realIdx from the same order: realIdx 2 with ten stamps skips eight and takes
		/// the last two. Picking a stamp sends it and then toggles the list, which collapses it
		/// because it is open.
		/// </summary>
		void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx)
		{
			var container = obj.GetComponent<ChatStampSelectButtonContainer> ();
			container.Init (
				stampUtility, 
				actualUseStampMids.Skip (4 * realIdx).Take (4).ToList (),
				stampMid => {
					this.SendStamp (stampMid);
					this.OnTapShowListButton ();
				});
		}

		/// <summary>
		/// Sends the stamp as the text "[stamp:&lt;mid&gt;]" to the room and records it as last
		/// used. It then re-sorts the owned stamps so the four-button recent row shows the new
		/// order at once.
		/// </summary>
		void SendStamp (long stampMid)
		{
			this.chatManager.OnSendMessage ("[stamp:" + stampMid + "]", 
				"rb message", 
				"chat/ratebattle/send/", 
				new Dictionary<string, string> () { 
					{ "room_id", data.GetRoomId() },
				});
			ChatStampUtility.SetLastUsedStampId (stampMid);
			// スタンプ情報を更新.
			this.actualUseStampMids =
				ChatStampUtility.GetStampIdsOrderByDescendingUsedTime (this.myOwnStampMids);
			this.latestUseStamps.Init (stampUtility, this.actualUseStampMids.Take (4), this.SendStamp);
		}

		internal void UpdateRoomStatus (RoomStatus roomStatus)
		{
			this.data = roomStatus;
			this.loader.Load (true);
		}
	}
}
