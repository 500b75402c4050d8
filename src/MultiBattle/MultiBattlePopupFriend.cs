/**
 *	@file	MultiBattlePopupFriend.cs
 *	@brief	マルチバトル　フレンド招待選択ポップアップ
 *	@date	2016/02/26
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePopupFriend : MultiBattlePopupBase
	{
		public class Param {
			public Param() {
			}
		}

		[SerializeField] AssetBundleLoader loader;
		[SerializeField] UIScrollView	scrollView;
		[SerializeField] GameObject		itemPrefab;
		[SerializeField] UISlider		slider;
		[SerializeField] GameObject		friendMask;
		[SerializeField] GameObject		guildMask;

		Param									bootParam;
		CharacterIconAsset						iconAsset;

		List<MemberData>		friends		= new List<MemberData>();
		List<MemberData>		guilds		= new List<MemberData>();

		List<MemberData>		contents;

		bool					isFriend	= true;

		MultiBattleFriendItem		currentItem;

		public override void Show(object param,UIPopup.Callback callback) {
			onClose			= callback;


			ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
			request.url	= "multibattle/invite/";
			request.onRecieveResponse	+= OnReceiveProtocol;
			request.isLoading			= false;

			//load の前に呼んで置かないと Loading表示がとぎれとぎれになってしまう
			//Close時は、Closeの直前で呼ぶ
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading(true);

		}

		//--------------------------------------------------------------------------------
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			if(iconAsset == null) {
				iconAsset			= new CharacterIconAsset(loader);
			}
			loader.Clear();

			friends.Clear();
			guilds.Clear();

			MemberData data;
			// フレンドとギルドメンバーを取得
			object param = null;
			if(service.responseObject.param.TryGetValue("friends",out param) == true){
				foreach(object item	in param as object[]) {
					data	= new MemberData(item as IDictionary<string,object>);
					if(data.favorite.mid != 0) {
						iconAsset.AddLoadMasterId(data.favorite.mid);
					}
					friends.Add(data);
				}
			}

			if(service.responseObject.param.TryGetValue("guildmember",out param) == true){
				foreach(object item	in param as object[]) {
					data	= new MemberData(item as IDictionary<string,object>);
					if(data.favorite.mid != 0) {
						iconAsset.AddLoadMasterId(data.favorite.mid);
					}
					guilds.Add(data);
				}
			}

			isFriend	= true;
			currentItem = null;

			loader.Load(true);
		}

		//--------------------------------------------------------------------------------
		public void OnLoadAsset() {

			//progressを消す
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

			gameObject.SetActive(true);

			UpdateList();
		}

		//--------------------------------------------------------------------------------
		// タブボタン押下
		public void OnPressButton(GameObject go) {
			isFriend	= go.name == "friend"? true : false;
			UpdateList();
		}

		/*
		 * @brief	選択フレンドのリストを更新する
		 */
		private void UpdateList() {
			if(isFriend == true) {
				friendMask.SetActive(true);
				guildMask.SetActive(false);
				contents	= friends;
			} else {
				friendMask.SetActive(false);
				guildMask.SetActive(true);
				contents	= guilds;
			}

			UIScrollContent content	= scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel	= true;
			content.onInitializeItem	= OnInitializeItem;
			//コンテンツ数があるようにする
			content.minIndex	= 0;
			content.maxIndex	= contents.Count -1;
			for(int i = 0; i < Math.Min(contents.Count,8); i++) {
				GameObject item	= NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				MultiBattleFriendItem	advData	= item.GetComponent<MultiBattleFriendItem>();
				advData.asset	= iconAsset;
				advData.onCkickInvite	= OnClickInvite;
				OnInitializeItem(item, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value	= 0;

			Show(onClose);
		}

		/*
		 * @brief コールバック
		 */
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			var data = contents[realIdx];
			MultiBattleFriendItem advData = obj.GetComponent<MultiBattleFriendItem>();
			advData.data	= data;
		}

		/*
		 * @brief	招待ボタンを押した
		 */
		private void OnClickInvite(MultiBattleFriendItem item) {
			currentItem		= item;

			ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
			request.url	= "multibattle/invite/execute/";
			request.onRecieveResponse	+= OnReceiveInvite;
			request.requestObject.param.Add("target",item.data.uid);
			request.isLoading			= false;

			//load の前に呼んで置かないと Loading表示がとぎれとぎれになってしまう
			//Close時は、Closeの直前で呼ぶ
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading(true);
		}
		/*
		 * @brief	招待した返事を受けた
		 */
		private	void	OnReceiveInvite(ProtocolService.ProtocolServiceBase service) {
			//progressを消す
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

			if (currentItem != null) {
				currentItem.data.invited		= true;
				currentItem.invited				= true;
			}
			
		}

		public void OnPressClose() {
			Close(string.Empty);
		}
	}
}
#endif
