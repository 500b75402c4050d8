/*
 * Lets the player pick a recipient for an item and send it, as a chain of callbacks. Show requests
 * the candidate list from item/sendlist/, OnReceiveUserListResponse parses and sorts it and starts
 * loading character icons, and OnLoadAsset opens the scrolling list. Tapping a row opens the
 * shared ItemMessagePopup in confirm mode; a "yes" answer posts to item/sendexe/, its response
 * switches the popup to the result page, and the final button tap is forwarded to onSendDone. The
 * item, count, selected user and user list are held in fields between these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 贈り相手選択画面のポップアップ
/// </summary>

public class ItemSelectUserPopup : MonoBehaviour
{
	public delegate void OnSendDone(object obj);

	public OnSendDone onSendDone;

	[SerializeField]
	AssetBundleLoader loader;
	[SerializeField]
	UIScrollView scrollView;
	[SerializeField]
	UISlider slider;

	[SerializeField]
	GameObject itemPrefab;

	[SerializeField]
	ItemMessagePopup messagePopup;

	[SerializeField]
	UILabel countLabel;

	CharacterIconAsset iconAsset;
	ItemListData.Item itemData;
	int itemCount;

	ItemListData.SendUser selectUser;

	List<ItemListData.SendUser> items = new List<ItemListData.SendUser>();


	/// <summary>
	/// 初期表示
	/// </summary>
	/// <param name="item">アイテムの情報</param>
	/// <param name="count">贈る個数</param>
	public void Show(ItemListData.Item item, int count)
	{
		// The icon asset is created on the first call and reused on later ones.
		if (iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(this.loader);
		}
		this.itemData	= item;
		this.itemCount	= count;

		ProtocolService.DefaultService		service = new ProtocolService.DefaultService();
		service.url		= "item/sendlist/";
		service.onRecieveResponse	+= OnReceiveUserListResponse;
		service.request.param.Add( "mid", this.itemData.mid.ToString() );
		service.request.param.Add( "consume_num", this.itemCount.ToString() );
		service.isLoading = false;
		ProtocolManager.Request(service);

		// The loading overlay shown here stays up until OnLoadAsset hides it after the icons have
		// loaded.
		MonoSingleton<SceneManager>.instance.ShowLoading( true, Loading.TYPE.CONNECT , 0 );
	}

	/// <summary>
	/// 贈り相手リスト受け取り時のコールバック
	/// </summary>
	/// <param name="service">プロトコルサービスベース</param>
	public void OnReceiveUserListResponse(ProtocolService.ProtocolServiceBase service)
	{
		// The list is rebuilt from scratch on every response; a response without send_users leaves
		// it empty.
		items.Clear();
		IDictionary<string, object> param = service.responseObject.param;
		object work;
		if (param.TryGetValue("send_users", out work))
		{
			foreach (object obj in work as object[])
			{
				items.Add(new ItemListData.SendUser(obj as IDictionary<string, object>));
			}
		}
		// Sorts by lastplay descending so the most recently active users come first: a user with
		// lastplay 2000 precedes one with 1000.
		items.Sort(( a, b ) =>
		{
			return Math.Sign( b.lastplay - a.lastplay );
		});
		this.loader.Clear();
		foreach( ItemListData.SendUser su in items )
		{
			// Users with mid 0 get no icon load queued.
			if( su.mid != 0 )
			{
				iconAsset.AddLoadMasterId( su.mid );
			}
		}
		this.loader.Load( true );
	}
  
	/// <summary>
	/// アセットのロードが終わった際に呼ばれるコールバック
	/// </summary>
	public void OnLoadAsset()
	{
		// ローディング表示を閉じる
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);

		//User一覧画面を開く
		this.gameObject.SetActive( true );

		countLabel.text = string.Format( "メンバー：{0}人", items.Count );
    
		UIScrollContent scrollContent = scrollView.GetComponent<UIScrollContent>();
		scrollContent.ResetAll();
		scrollContent.onInitializeItem = OnInitializeItem;

		scrollContent.minIndex = 0;
		// With an empty list maxIndex becomes -1 and no rows are created below.
		scrollContent.maxIndex = items.Count-1;
  
		//最大Prefabを作成
		int cnt = Mathf.Min( items.Count, 16 );
		// At most 16 row objects are created. With 40 users, rows 0–15 are filled here, and other
		// indices receive their data through the onInitializeItem callback assigned above.
		for( int i = 0; i < cnt; i++ )
		{
			//Prefab作成
			GameObject obj = NGUITools.AddChild( scrollView.gameObject, itemPrefab );
			ItemSendUser itemSendUser = obj.GetComponent<ItemSendUser>();
			// asset must be set before OnInitializeItem assigns data, because the row's data
			// setter passes it to its icon.
			itemSendUser.asset = iconAsset;
			itemSendUser.onTapUser	= new ItemSendUser.OnTapUser( OnClickSendUser );
			OnInitializeItem( obj, 0, i );
		}
		//スクロールコンポーネントを更新する
		scrollContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// User一覧生成時のコールバック
	/// </summary>
	/// <param name="obj">作成したオブジェクト</param>
	/// <param name="wrapIdx">生成された数</param>
	/// <param name="realIdx">1番上の最初に作成のリストでの位置</param>
	public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		obj.GetComponent<ItemSendUser>().data		= items[realIdx];
	}
  
	/// <summary>
	/// キャンセルのコールバック
	/// </summary>
	public void OnClickCancel()
	{
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// User選択時のコールバック
	/// </summary>
	/// <param name="user">選択したUser</param>
	public void OnClickSendUser(ItemSendUser user)
	{
		this.selectUser = user.data;

		// ポップアップを表示する
		if (this.selectUser != null)
		{
			// The button callback is rebound on every selection because OnReceiveExecResponse
			// switches it to OnResult.
			this.messagePopup.onClickButton = OnConfirm;
			this.messagePopup.Show(ItemMessagePopup.TYPE.CONFIRM, itemData, selectUser, itemCount);
		}
	}

	private void OnConfirm(object obj)
	{
		// Only a button whose GameObject is named "yes" triggers the send; any other name just
		// leaves the popup closed.
		if (obj.ToString() == "yes" && this.selectUser != null)
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "item/sendexe/";
			service.onRecieveResponse += OnReceiveExecResponse;
			service.request.param.Add("send_uid", this.selectUser.uid);
			service.request.param.Add("mid", this.itemData.mid.ToString());
			service.request.param.Add("consume_num", this.itemCount.ToString());
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0);
		}
	}

	public void OnReceiveExecResponse(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0, false);

		// 成功のとき
		this.messagePopup.onClickButton = OnResult;
		this.messagePopup.Show(ItemMessagePopup.TYPE.RESULT, itemData, selectUser, itemCount);
	}

	private void OnResult(object obj)
	{
		if (this.onSendDone != null)
		{
			this.onSendDone.Invoke(obj);
		}
	}
}
