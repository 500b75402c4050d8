/**
 *	@file	MultiBattlePopupHistory.cs
 *	@brief	マルチバトル ポップアップ 履歴
 *	@date	2016/02/26
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePopupHistory : MultiBattlePopupBase
	{
		[SerializeField] AssetBundleLoader loader;
		[SerializeField] UIScrollView	scrollView;
		[SerializeField] GameObject		itemPrefab;
		[SerializeField] UISlider		slider;

		CharacterIconAsset					iconAsset;

		List<MemberData>	contents	= new List<MemberData>();

		public override void Show(object param,UIPopup.Callback callback) {
			onClose			= callback;


			ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
			request.url	= "multibattle/history/";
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
				iconAsset	= new CharacterIconAsset(loader);
			}
			loader.Clear();

			contents.Clear();

			// 履歴のユーザーを取得
			object param = null;
			if(service.responseObject.param.TryGetValue("users",out param) == true){
				MemberData data;
				foreach(object item	in param as object[]) {
					data	= new MemberData(item as IDictionary<string,object>);
					if(data.favorite.mid != 0) {
						iconAsset.AddLoadMasterId(data.favorite.mid);
					}
					contents.Add(data);
				}
			}

			loader.Load(true);
		}

		//--------------------------------------------------------------------------------
		public void OnLoadAsset() {

			//progressを消す
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

			gameObject.SetActive(true);

			UpdateList();
		}

		/*
		 * @brief	履歴リストを更新する
		 */
		private void UpdateList() {
			UIScrollContent content	= scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel	= true;
			content.onInitializeItem	= OnInitializeItem;
			//コンテンツ数があるようにする
			content.minIndex	= 0;
			content.maxIndex	= contents.Count -1;
			for(int i = 0; i < Math.Min(contents.Count,8); i++) {
				GameObject item	= NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				MultiBattleHistoryItem	advData	= item.GetComponent<MultiBattleHistoryItem>();
				advData.asset	= iconAsset;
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
			MultiBattleHistoryItem advData = obj.GetComponent<MultiBattleHistoryItem>();
			advData.data	= data;
		}
		//--------------------------------------------------------------------------------------------
		private void OnPressItem() {
			Close(string.Empty);
		}

		public void OnPressClose() {
			Close(string.Empty);
		}


	}
}
#endif
