/**
 *	@file	MultiBattlePopupAbility.cs
 *	@brief	マルチバトル ポップアップ アビリティ
 *	@date	2016/10/18
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#if true
namespace MultiBattle
{
	public class MultiBattlePopupAbility : MultiBattlePopupBase
	{
		public class Param {
			public Param() {
			}
		}

		[SerializeField] AssetBundleLoader loader;

		[SerializeField] UIScrollView	scrollView;
		[SerializeField] GameObject		itemPrefab;
		[SerializeField] UISlider		slider;
		[SerializeField] UILabel		nameLabel;
		[SerializeField] UILabel		infoLabel;
		[SerializeField] UILabel		numLabel;

		Param		bootParam;

		List<AbilityData>	contents = new List<AbilityData>();

		int msnum;
		int msmax;
		AbilityData selectData;

		public override void Show(object param,UIPopup.Callback callback) {
			onClose			= callback;


			ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
			request.url	= "multibattle/skill/";
			request.onRecieveResponse	+= OnReceiveProtocol;
			request.isLoading			= false;

			//load の前に呼んで置かないと Loading表示がとぎれとぎれになってしまう
			//Close時は、Closeの直前で呼ぶ
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading(true);

		}

		//--------------------------------------------------------------------------------
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			//progressを消す
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

			contents.Clear();

			msnum	= 0;
			msmax	= 0;
			selectData	= null;
			AbilityData	defAbility	= null;
			bool	isowned = false;

			// 所有スキル値
			object param = null;
			if(service.responseObject.param.TryGetValue("msnum",out param) == true){
				msnum	= int.Parse(param.ToString());
			}

			// 設定可能スキル数
			if(service.responseObject.param.TryGetValue("msmax",out param) == true){
				msmax	= int.Parse(param.ToString());
			}

			// スキルリストを取得
			if(service.responseObject.param.TryGetValue("skills",out param) == true){
				AbilityData	data;
				foreach(object item	in param as object[]) {
					data		= new AbilityData(item as IDictionary<string,object>);
					if (defAbility == null) {
						defAbility = data;
					}
					if(data.isset == true){
						selectData	= data;
						data.selected = true;
						SetLabels(data);
						isowned	= true;
					}else{
						data.selected = false;
					}

					contents.Add(data);
				}
			}

			numLabel.text	= string.Format("{0}/{1}",msnum,msmax);

			gameObject.SetActive(true);

			UIScrollContent content	= scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();
			scrollView.restrictWithinPanel	= true;
			content.onInitializeItem	= OnInitializeItem;
			//コンテンツ数があるようにする
			content.minIndex	= 0;
			content.maxIndex	= contents.Count -1;

			int initcount = Math.Min(contents.Count,16);
			for(int i = 0; i < initcount; i++) {
				GameObject item	= NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				MultiBattleAbilityItem advData	= item.GetComponent<MultiBattleAbilityItem>();
				advData.onPress	= OnPressItem;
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
			MultiBattleAbilityItem advData = obj.GetComponent<MultiBattleAbilityItem>();
			advData.data	= data;
		}

		//---------------------------------------------------------------------------------------------------------------
		void SetLabels(AbilityData data){
			if(data != null && data.master != null && data.selected == true){
				nameLabel.text	= data.master.name;
				infoLabel.text	= data.master.info;
			}else{
				nameLabel.text	= string.Empty;
				infoLabel.text	= string.Empty;
			}
		}

		void OnPressItem(MultiBattleAbilityItem item) {
			if(item.data == null) {
				return;
			}

			foreach(AbilityData data in contents) {
				data.isset		= false;
				data.selected	= false;
			}

			foreach(AbilityData data in contents) {
				if(data == item.data) {
					if(selectData == data) {
						data.selected	= false;
						data.isset		= false;
						selectData		= null;
					} else {
						data.selected	= true;
						data.isset		= data.isowned? true	: false;
						selectData		= data;
					}
					SetLabels(selectData);
					break;
				}
			}

			UIScrollContent content	= scrollView.GetComponent<UIScrollContent>();
			foreach(Transform child	in content.childrens) {
				var ji	= child.GetComponent<MultiBattleAbilityItem>();
				if(ji != null) {
					ji.UpdateData();
				}
			}
		}

		/*
		 * @brief	「これでいく」をクリック
		 */
		public	void OnPressExec() {

			ProtocolService.DefaultService request	= new ProtocolService.DefaultService();
			request.url	= "multibattle/skill/set/";
			request.onRecieveResponse	+= OnReceiveSetAbility;
			if(selectData != null && selectData.isowned == true){
				request.request.param.Add("msid",selectData.msid.ToString());
			}else{
				request.request.param.Add("msid","0");
			}
			request.isLoading			= false;

			//load の前に呼んで置かないと Loading表示がとぎれとぎれになってしまう
			//Close時は、Closeの直前で呼ぶ
			ProtocolManager.Request(request);
			MonoSingleton<SceneManager>.instance.ShowLoading(true);
		}
		public void OnReceiveSetAbility(ProtocolService.ProtocolServiceBase service) {
			//progressを消す
			MonoSingleton<SceneManager>.instance.HideLoading(0.0f);

			string value = "0";
			object param = null;

			if(service.responseObject.param.TryGetValue("msid",out param) == true){
				value	= param.ToString();
			}

			// 呼び出し元で、スキルカード一覧をリクエストしているため、
			// paramに指定したスキルIDを入れて処理して貰うようにする
			// 万が一設定に失敗しても通常のCloseと同じ動きになるだけ
			Close(value);
		}

		public void OnPressClose() {
			Close(string.Empty);
		}
	}
}
#endif
