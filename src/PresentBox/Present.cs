/*
 * Drives the present box screen. OnStartScene makes the first scroll view the active tab and hooks
 * each view's pack-open callback. requestProtocol sends a service and shows the connecting
 * overlay; OnReceiveProtocol queues tutorial guide resources and starts the asset load.
 * OnLoadAsset then shows the main panel and renders the active tab. Later button handlers mostly
 * forward to ActiveTabView, so each action applies to whichever tab was selected last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Definition;
using PresentData;

namespace PresentBox //namespace始め
{
	/// <summary>プレゼントBOX</summary>
	public class Present : MonoBehaviour //class開始
	{
		/// <summary>ローダー</summary> 
		[SerializeField] private AssetBundleLoader loader;
		/// <summary>メインGameObject</summary> 
		[SerializeField] private GameObject main;
		/// <summary>確認ポップアップ</summary> 
		[SerializeField] private ConfirmPopup confirmPopup;
		/// <summary>ソートポップアップ</summary> 
		[SerializeField] private PresentSortMenu sortPopup;
		/// <summary>所持上限ポップアップ</summary> 
		[SerializeField] private GameObject limitHavePopup;
		/// <summary>パックアイテム表示</summary> 
		[SerializeField] private PresentPackItemOpenPopup packOpenPopup;
		/// <summary>新規チュートリアル用ガイドプレハブ</summary> 
		[SerializeField] private TutorialGuide tutorialGuide;

		/// <summary>アセットローダー</summary> 
		private BonusData.Loaders loaders;

		/// <summary>実体化されているPresentScrollViewのリスト</summary> 
		[SerializeField]
		private List<PresentScrollView> viewList = new List<PresentScrollView >();
		/// <summary>
		/// Set to viewList[0] in OnStartScene and changed afterwards only by OnChangeValue;
		/// handlers that use it need OnStartScene to have run first.
		/// </summary>
		internal PresentScrollView ActiveTabView { get; private set; }

		/// <summary>起動時処理</summary>
		private void Awake()
		{
			// Main stays hidden until OnLoadAsset, so no tab content shows while data and assets
			// are loading.
			main.gameObject.SetActive(false);
			loaders = new BonusData.Loaders(loader);
		}

		/// <summary>アセットローダー 取得</summary>
		public BonusData.Loaders GetLoaders()
		{
			return loaders;
		}
		
		/// <summary>開始処理</summary>
		public void OnStartScene(object param)
		{
			// Drops bundles already queued on the loader before this screen queues its own.
			loader.Clear();

			// Needs viewList to hold at least one view; the first entry is the default tab.
			ActiveTabView = viewList [ 0];
			ActiveTabView.RequestIndex( false);

			foreach (var view in viewList){
				view.onClickPackOpen = OnClickPackItem;
			}
		}

		/// <summary>Protocolリクエスト</summary>
		public void requestProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// The response handler is attached to the given service instance, so each requested
			// service reports back to OnReceiveProtocol.
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request (service);
			// The overlay opened here is closed in OnLoadAsset once assets finish, so it covers
			// both the request and the load.
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
		}

		/// <summary>データ受信時の処理</summary>
		private void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			// 新規用ガイドリソースが存在すれば取得する
			tutorialGuide.ParseFirstGuide(loader, service.responseObject.param);

			// EventDelegate.Set replaces earlier onLoad handlers, so repeated requests don't stack
			// OnLoadAsset calls.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		/// <summary>リソース受取時の処理</summary>
		public void OnLoadAsset()
		{
			// 新規用ガイドの状態を更新し、リソースを受け取る
			tutorialGuide.OnLoadFirstGuide(loader, false);

			main.gameObject.SetActive(true);
			ActiveTabView.SetSortAndFilterName();
			ActiveTabView.RendererItemPanel();

			MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
			// The guide starts only after the loading overlay is hidden, so it runs over the
			// visible screen.
			if (tutorialGuide.isFirstGuide) {
				tutorialGuide.StartFirstGuide (0, false, null);
			}
			
		}

		/// <summary>受け取りボタンクリック</summary>
		public void OnClickItemGetButton()
		{
			// With no items on the active tab the click does nothing and no confirmation appears.
			if (0 < ActiveTabView.ItemCount) {
				// The shared confirm popup gets its yes callback again on every click, so it runs
				// the get action of the button that opened it.
				confirmPopup.onClickYes = OnItemGet;
				confirmPopup.Show (null);
			}
		}

		/// <summary>single受け取り</summary>
		public bool OnItemGet()
		{
			ActiveTabView.RequestGetItems();
			return true;
		}

		/// <summary>すべて受け取りボタンクリック</summary>
		public void OnClickAllGetButton()
		{
			if ( 0 < ActiveTabView.ItemCount) {
				confirmPopup.onClickYes = OnAllGet;
				confirmPopup.Show (null);
			}
		}

		/// <summary>All受け取り</summary>
		public bool OnAllGet()
		{
			ActiveTabView.RequestGetAll();
			return true;
		}

		/// <summary>キャンセルボタン押下時の処理</summary>
		public void OnClickCancel()
		{
			var id = this.gameObject.GetComponent<SceneRoot>().sceneId;
			MonoSingleton<SceneManager>.instance.RemoveScene(id);
		}

		/// <summary>タブボタン押下時の処理</summary>
		public void OnChangeValue(PresentScrollView view, UIToggle toggle)
		{
			// Only a switch to a different tab asks for a new index; tapping the current tab just
			// keeps it selected.
			if ( ActiveTabView != view) {
				ActiveTabView = view;
				ActiveTabView.RequestIndex( false);
			}
			// Forces the toggle back on, so tapping the already selected tab can't leave it
			// unchecked.
			toggle.value = true;
			
		}

		/// <summary>指定したViewだけアクティブ化</summary>
		public void SetActive(PresentScrollView target)
		{
			foreach(var view in viewList){
				view.gameObject.SetActive( target == view);
			}
		}

		/// <summary>ソートボタン押下時の処理</summary>
		public void OpenSortPopup()
		{
			sortPopup.Show();
		}

		/// <summary>ソートポップアップ閉じるボタン</summary>
		public void closeSortPopup()
		{
			sortPopup.Hide();
		}

		/// <summary>ソート設定変更</summary>
		internal void ChangeSortSettings(PresentSortMenu.TYPE type, Commons.SortOrderButton.ORDER order, PresentCategoryFilterButton.CATEGORY filter, IEnumerable<CharacterRarity> cardRares, IEnumerable<SkillRarity> skillRares, IEnumerable<ATTR> attrs)
		{
			ActiveTabView.SetSortSettings(type, order, filter, cardRares, skillRares, attrs);
		}

		/// <summary>所持上限ポップアップ表示</summary>
		public void OpenFilledPopup(string msg, int cnt = 0, bool isPackContain = false)
		{
			// An empty message leaves the labels as they were last set and only reopens the popup.
			if(!string.IsNullOrEmpty(msg))
			{
				var labels = limitHavePopup.GetComponentsInChildren<UILabel>(true);
				foreach(var label in labels)
				{
					// Labels are matched by object name; the true argument includes inactive
					// children, so the hidden PackDesc label can be found and shown.
					if(label.name == "OverflowItem")
					{
						label.text = msg;
					}
					else if(label.name == "OverflowCount")
					{
						if( cnt > 0) {
							// For cnt = 3 the label is the localized other text, then 3, then the
							// unit text; a count of zero or less clears it.
							label.text = Localization.Get("CMN_OTHER") + cnt.ToString() + Localization.Get("CMN_SUBJECT_COUNT_UNIT");
						} else {
							label.text = string.Empty;
						}
					}
					else if(label.name == "PackDesc")
					{
						label.gameObject.SetActive(isPackContain);
					}
				}
			}
			limitHavePopup.SetActive(true);
		}

		/// <summary>処理なしで閉じるボタン</summary>
		public void CloseFilledPopup()
		{
			limitHavePopup.SetActive(false);
		}

		/// <summary>個別表示</summary>
		public void OnClickPackItem(PresentData.Item pack)
		{
			// Passes this screen and the shared loaders so the popup loads icons through the same
			// loader.
			packOpenPopup.Show(this, loaders, pack);
		}

		/// <summary>売却 売却ボタンが押された時</summary>
		public void OnChangeSellMode()
		{
			ActiveTabView.ChangeSellMode();
		}

		/// <summary>売却 選択解除が押された時</summary>
		public void OnClearSellSelect()
		{
			ActiveTabView.ClearSellSelectStatus();
		}

		/// <summary>売却 選んで売却が押された時</summary>
		public void OnSellSelected()
		{
			ActiveTabView.ShowSellPopup();
		}

		private delegate void OnReadyCallback();
	}
}
