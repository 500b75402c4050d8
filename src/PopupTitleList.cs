/*
 * Lists the player's owned titles in a scroll view, filtered by both the saved filter setting and
 * the mask passed to Show. Show stores the preference key that serves as the prefix for loading
 * and saving sort settings, and then Init rebuilds the list. OnTitleDataUpdate and a confirmed
 * sort also call Init. Tapping an item opens the detail popup, and the sort popup returns its
 * choices through OnSortCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupTitleList : TitlePopup {
	// タイトル
	[SerializeField]
	protected UILabel titleLabel;
	
	// リストスクロール
	[SerializeField]
	protected UIScrollView scrollView;

	// アイテムのプレハブ
	[SerializeField]
	protected GameObject itemPrefab;

	// 件数
	[SerializeField]
	UISlider slider;
	[SerializeField]
	protected UILabel itemCount;

	// ソート条件
	[SerializeField]
	protected UILabel filterLabel;

	// ダイアログ
	[SerializeField]
	protected PopupTitleDetail titleDetail;
	
	[SerializeField]
	protected PopupTitleShop titleShop;
	
	[SerializeField]
	protected PopupTitleConfirm titleConfirm;
	
	[SerializeField]
	protected PopupTitleSort titleSort;
	
	// パラメータ
	protected CharacterTitle parent;
	protected UIPopup.Callback callback;
	
	// フィルタ条件
	protected TitleData.TYPE filterMask;

	// 表示用データ
	protected List<CharacterTitle.UserTitle> contents = new List<CharacterTitle.UserTitle>();
	static Color diableColor = new Color32(153, 149, 102, 255);

	protected string prefKey = string.Empty;
	/// <summary>
	/// Returns the key from Show, so each list keeps its own sort settings; the key must be set
	/// before LoadSortParam runs.
	/// </summary>
	public override string prefix{
		get{
			return prefKey;
		}
	}

	public void Show(CharacterTitle _parent, UIPopup.Callback _callback, TitleData.TYPE _mask, string _key) {
		parent = _parent;
		callback = _callback;
		filterMask = _mask;
		prefKey = _key;
		
		LoadSortParam();
		Init();
		
		base.Show(callback);
	}

	public override void OnTitleDataUpdate(){
		Init();
	}

	// リストを動的に作成する
	protected virtual void CreateList(){
		// The parent returns the titles already sorted; only filtering is done here.
		List<CharacterTitle.UserTitle> list = parent.GetUserTitle(sortParam, sortDir);
		contents.Clear();
		
		// 条件で絞り込む
		int totalCount = 0;
		foreach(CharacterTitle.UserTitle data in list) {
			// totalCount counts every owned title, even those the filter hides. Example: 10 owned
			// titles with 3 matching give 3 rows and a header of 10.
			if(data.count > 0) {
				// 所持数が0以下は無効、タイプで絞り込む
				if((data.title.type & ((int)filterParam & (int)filterMask)) != 0) {
					contents.Add(data);
				}
				totalCount ++;
			}
		}
		// ヘッダ部分の件数表示
		itemCount.text = Localization.Format("ITEM_HAVE_FORMAT", new object[]{totalCount});
	}

	protected void Init(){
		// ポップアップ表示
		this.gameObject.SetActive(true);
		CreateList();

		// The label describes only the filter bits that the mask allows.
		filterLabel.text = GetFilterString(filterParam & filterMask);
		

		// 表示用のアイテムを最大16件作成
		UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
		content.ResetAll();
		scrollView.restrictWithinPanel = true;
		content.onInitializeItem = OnInitializeItem;
		content.minIndex = 0;
		// An empty list gives a maxIndex of -1 and creates no rows.
		content.maxIndex = contents.Count - 1;
		// Only min(count, 16) row objects are created and filled for indexes from 0; later indexes
		// go through the onInitializeItem callback set above.
		int createCount = Math.Min(contents.Count, 16);
		for(int i=0; i<createCount; i++){
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab) as GameObject;
			obj.GetComponent<TitleItem1>().onItemTap = OnItemTap;
			// wrapIdx is passed as 0, and OnInitializeItem uses only realIdx.
			OnInitializeItem(obj, 0, i);
		}
		content.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
		slider.value = 0;
	}
	
	protected virtual void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx) {
		obj.GetComponent<TitleItem1>().data = contents[realIdx];
	}

	protected virtual void OnItemTap(TitleItem1 item){
		// 詳細ダイアログ表示
		titleDetail.Show(parent, null, item.data);
	}

	public void OnPressSort() {
		titleSort.Show(parent, OnSortCallback, sortDir, sortParam, filterParam, filterMask);
	}

	void OnSortCallback(object obj){
		// Only an "ok" result copies the settings back, saves them and rebuilds the list; any
		// other result keeps the current ones.
		if(obj.ToString() == "ok"){
			sortDir = titleSort.sortDir;
			sortParam = titleSort.sortParam;
			filterParam = titleSort.filterParam;
			SaveSortParam();
			Init();
		}
	}
}
