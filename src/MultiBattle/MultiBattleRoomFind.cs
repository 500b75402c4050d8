/*
 * Lists open multi-battle rooms of the current room type and lets the player enter one. IsReady
 * starts a room-list request whose response replaces roomData and calls Reload, which copies the
 * rooms into contents and queues favorite-character icons on the shared loader. OnLoadAsset hides
 * the loading indicator and shows the list through OnActive or OnShowReady, and OnActive builds up
 * to 16 recycled rows that OnInitializeItem binds to rooms. Tapping a row sends an entry request
 * and moves to the battle-ready content on success. A server-given wait disables the reload
 * button, and Update counts it down each frame.
 */
namespace MultiBattle
{
	using System.Collections.Generic;
	using UnityEngine;

	/***********************************************************************************************************/
	public class MultiBattleRoomFind : MultiBattlePanel
	{
		/***********************************************************************************************************/
		private static float CHECKTIMEPERIOD = 5.0f;	// 部屋のリスト取得周期
		/***********************************************************************************************************/
		[SerializeField]
		private AssetBundleLoader		loader = null;
		[SerializeField]
		private UIScrollView			scrollView;
		[SerializeField]
		private GameObject				itemPrefab = null;
		[SerializeField]
		private UISlider				slider;
		[SerializeField]
		private Commons.LongTap			reloadButton;

		// private member
		private List<RoomData>			contents = new List<RoomData>();
		private CharacterIconAsset		iconAsset = null;
		private float					checkInterval = CHECKTIMEPERIOD;
		private float					checkTime = 0.0f;
		/// <summary>
		/// Seconds left before the reload button is enabled again; zero or below means no cooldown
		/// is running.
		/// </summary>
		private float					unableReloadSecond = 0.0f;

		/***********************************************************************************************************/
		public override bool IsReady()
		{
			checkTime = 0.0f;
			checkInterval = this.battleData.interval;
			// The server interval is floored at CHECKTIMEPERIOD: an interval of 2 becomes 5, while
			// 10 stays 10.
			if(checkInterval < CHECKTIMEPERIOD){
				checkInterval = CHECKTIMEPERIOD;
			}

			// ロビー情報取得
			RequestList();
			// Reports not ready while the room-list request started just above is still pending.
			return false;
		}
		/***********************************************************************************************************/
		private void Update()
		{
			// Counts down the cooldown set in OnLoadAsset by frame time; the button is re-enabled
			// on the first frame it reaches zero or below, so a 3-second wait ends on the first
			// frame after about 3 seconds have passed.
			if(this.unableReloadSecond > 0.0f){
				this.unableReloadSecond -= Time.deltaTime;
				if(this.unableReloadSecond <= 0.0f){
					this.reloadButton.isEnabled = true;
				}
			}
		}
		/***********************************************************************************************************/
		public void RequestList()
		{
			checkTime = 0.0f;

			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/room/";
			// The room type goes out as its integer value.
			service.request.param.Add("type", ((int)this.roomType).ToString());
			service.onRecieveResponse += (response)=>
			{
				// 多人数戦ロビー情報更新
				this.roomData = new RoomListData(response.responseObject.param);

				// The new roomData is in place before Reload reads its rooms.
				Reload();
			};

			// 各自で制御
			service.isLoading = false;
			// With isLoading off, the CONNECT indicator is shown here instead and hidden again in
			// OnLoadAsset.
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
		/***********************************************************************************************************/
		private void Reload()
		{
			// ロビー情報から表示用マスターデータ切り出し
			contents.Clear();
			// contents is a copy of the room list that the scroll rows index into by position.
			foreach(var data in this.roomData.rooms) contents.Add(data);

			// アイコンを読み込む
			if(this.iconAsset == null){
				// The icon asset is created once and kept until OnInActive drops it.
				this.iconAsset = new CharacterIconAsset(this.loader);
			}
			this.loader.Clear();
			foreach(var data in contents){
				// 設定あり
				if(data.favorite.mid != 0){
					// A favorite mid of 0 means the room has no favorite set, so no icon is queued
					// for it.
					this.iconAsset.AddLoadMasterId(data.favorite.mid);
				}
			}
			this.loader.Load();
		}
		/***********************************************************************************************************/
		public override void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			// すでに表示されていたら即表示
			if(gameObject.activeSelf){
				OnActive();
			}
			else{
				OnShowReady();
			}

			// A positive reloadWaitSecond from the server disables reload and starts the countdown
			// that Update runs.
			if(this.roomData.reloadWaitSecond > 0.0f){
				this.reloadButton.isEnabled = false;
				this.unableReloadSecond = this.roomData.reloadWaitSecond;
			}
		}
		/***********************************************************************************************************/
		public override void OnActive()
		{
			// checkTime holds an absolute Time.time value one check interval from now.
			checkTime = Time.time + checkInterval;

			// スクロールビューの再設定
			var contents = scrollView.GetComponent<UIScrollContent>();
			contents.ResetAll();
			scrollView.restrictWithinPanel = true;

			// コールバック設定
			contents.onInitializeItem = OnInitializeItem;
			// 再利用が有効な範囲
			contents.minIndex = 0;
			// Recycling is bounded to valid list indices; with 0 rooms maxIndex is -1 and no rows
			// are built. this.contents is the room list, while the bare contents here is the local
			// scroll component.
			contents.maxIndex = this.contents.Count - 1;
			// 先に16コ生成する
			var num = System.Math.Min(this.contents.Count, 16);
			// Only min(Count, 16) rows are created: 40 rooms give 16 rows bound to indices 0 to
			// 15, and 5 rooms give 5 rows. Further rooms are reached by recycling rows through
			// onInitializeItem.
			for(var i = 0; i < num; ++i){
				var obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var item = obj.GetComponent<MultiBattleRoomItem>();
				// Each row gets the click handler and the shared icon asset before its data is
				// set, because the data setter passes asset on to the icon.
				item.onClick = OnClickItem;
				item.asset = this.iconAsset;

				// データセット
				OnInitializeItem(obj, 0, i);
			}

			// 並べる
			contents.SortBasedOnScrollMovement();
			scrollView.ResetPosition();

			slider.value = 0.0f;
		}
		/***********************************************************************************************************/
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			// データセット
			var item = obj.GetComponent<MultiBattleRoomItem>();
			// realIdx indexes the room list directly; wrapIdx is not used.
			item.data = this.contents[realIdx];
		}
		/***********************************************************************************************************/
		private void OnClickItem(MultiBattleRoomItem item)
		{
			// エントリー
			if(item.data != null){
				// Runs only for rows that hold data, sending that room's id to request entry.
				var service = new ProtocolService.DefaultService();
				service.url = "multibattle/room/entry/";	// 部屋への入室
				service.request.param.Add("roomid", item.data.roomid.ToString());
				service.onRecieveResponse += (response)=>
				{
					// The indicator shown after the request is hidden first, whether entry
					// succeeded or not.
					MonoSingleton<SceneManager>.instance.HideLoading();

					var info = new RoomInfo(response.responseObject.param);
					// An rcode of NONE means entry succeeded and the returned status is kept for
					// the battle-ready content; any other code shows the server's err_info in an
					// alert and stays on this list.
					if(info.rcode == RoomInfo.Code.NONE)
					{
						// 準備ステータスに入る
						this.roomStatus = info.status;
						SetContent(CONTENT.BATTLEREADY);
					}
					else{
						MultiBattlePopup.ShowAlert(info.err_info, null);
					}
				};

				// 各自で表示制御
				service.isLoading = false;
				ProtocolManager.Request(service);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
		}
		/***********************************************************************************************************/
		public void OnPressButton(GameObject go)
		{
			// Buttons are told apart by GameObject name; only "return" is handled, and it goes
			// back to room selection.
			switch(go.name){
			case "return":
				SetContent(CONTENT.ROOMSELECT);
				break;
			}
		}
		/***********************************************************************************************************/
		public override void OnInActive()
		{
			scrollView.GetComponent<UIScrollContent>().ResetAll();
			this.contents.Clear();

			// Dropping the icon asset makes the next Reload create a fresh one.
			this.iconAsset = null;
		}
	}
}
