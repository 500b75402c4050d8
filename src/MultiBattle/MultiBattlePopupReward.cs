/*
 * Shows the reward list for one area and level. Show sends both values to the server, and
 * OnReceiveProtocol builds RewardItem rows with BuildList, using loaders that wrap the shared
 * loader, and then starts the load. OnLoadAsset fills a scroll list backed by a limited pool of
 * row objects. Each row either shows a title or shows a reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle {

	/// <summary>
	/// 報酬PANEL
	/// </summary>
	public class MultiBattlePopupReward : MultiBattlePopupBase {
	
		/// <summary>
		/// 起動時パラメータ
		/// </summary>
		public class Param {
		
			public int area;
			public int level;

			public Param(int area, int level) {
				this.area = area;
				this.level = level;
			}
		}

		/// <summary>
		/// ローダー
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private UISlider slider;

		/// <summary>
		/// 初期化用
		/// </summary>
		private Param bootParam;

		/// <summary>
		/// Loaders
		/// </summary>
		private BonusData.Loaders loaders;

		/// <summary>
		/// 表示内容
		/// </summary>
		private List<RewardItem> contents;

		/// <summary>
		/// 起動
		/// </summary>
		public override void Show(object param, UIPopup.Callback callback) {
			onClose = callback;
			bootParam = param as Param;
			if (bootParam == null) {
				Close(null);
				return;
			}

			// 報酬情報取得
			var service = new ProtocolService.DefaultService();
			service.url = "multibattle/reward/";
			service.onRecieveResponse += OnReceiveProtocol;
			// Area and level are sent as strings; a null or wrong param type never reaches this
			// point.
			service.request.param.Add("area", bootParam.area.ToString());
			service.request.param.Add("level", bootParam.level.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
		}

		/// <summary>
		/// 情報を取得
		/// </summary>
		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service) {
			if (loaders == null) {
				// The loaders are made once around the serialized loader. The Clear below starts
				// each response with an empty queue.
				loaders = new BonusData.Loaders(loader);
			}
			loader.Clear();

			// contents is replaced wholesale and stays null until the first response, so
			// UpdateList depends on this having run.
			contents = RewardItem.BuildList(loaders, service.responseObject.param);

			// リソースのロード
			loader.Load(true);
		}

		/// <summary>
		/// ロード完了通知を受ける
		/// </summary>
		public void OnLoadAsset() {
			MonoSingleton<SceneManager>.instance.HideLoading(0f);
			gameObject.SetActive(true);

			UpdateList();
		}

		/// <summary>
		/// リスト更新
		/// </summary>
		private void UpdateList() {
			UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
			content.ResetAll();

			scrollView.restrictWithinPanel = true;
			content.onInitializeItem = OnInitializeItem;
			content.minIndex = 0;
			content.maxIndex = contents.Count - 1;
			// At most 24 row objects are made; rows beyond those are filled through
			// onInitializeItem using their real index.
			int count = Math.Min(contents.Count, 24);
			for (int i = 0; i < count; i++) {
				var child = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
				var script = child.GetComponent<MultiBattleRewardItem>();
				// Set before OnInitializeItem because the row's data setter passes loaders to its
				// icon.
				script.loaders = loaders;
				OnInitializeItem(child, 0, i);
			}
			content.SortBasedOnScrollMovement();
			scrollView.ResetPosition();
			slider.value = 0f;

			base.Show(onClose);
		}

		/// <summary>
		/// 項目表示初期化
		/// </summary>
		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
			var item = obj.GetComponent<MultiBattleRewardItem>();
			// realIdx indexes contents directly and must lie within minIndex..maxIndex.
			item.data = contents[realIdx];
		}

		/// <summary>
		/// 閉じるボタン押下
		/// </summary>
		public void OnPressClose() {
			Close(string.Empty);
		}
	}
}
