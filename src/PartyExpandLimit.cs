/*
 * Scene that lets the player raise the party limit. OnStartScene fetches the current expansion
 * data from "shop/expand/", and the response opens the confirm view. ExecExpand posts to
 * "shop/expand/exec/" with the party target, then shows either the success view or the go-to-shop
 * popup. Closing removes the scene and calls the finish callback only if an expansion succeeded
 * during this visit. expandData is set by the first response, is shared by both views, and must
 * exist before ExecExpand runs.
 */
using UnityEngine;

// パーティ枠拡張機能.
public class PartyExpandLimit : MonoBehaviour
{
	public class BootParam
	{
		public OnExpandFinish onFinish;
	}

	public delegate void OnExpandFinish();
	public OnExpandFinish onExpandFinish;
	[SerializeField] GameObject popupBase;
	[SerializeField] ConfirmView confirmView;
	[SerializeField] SuccessResultView successResultView;

	ShopExpandLimit.ExpandTarget target;
	ShopData.ShopExpandLimitData expandData;
	bool isDoneExpand;
	int beforeLimitNum;

	void Awake()
	{
		// The popup stays hidden until the first response arrives.
		popupBase.SetActive(false);
		target = ShopExpandLimit.ExpandTarget.PARTY;
	}

	public void OnStartScene(object param)
	{
		var bootParam = param as BootParam;

		// Precondition: param must be a BootParam, since the cast result is used without a check.
		onExpandFinish = bootParam.onFinish;
		var service = new ProtocolService.DefaultService();
		service.url = "shop/expand/";
		service.onRecieveResponse += OnReceiveShopExpandLimit;
		// The connect indicator is shown through the scene manager right after the request and
		// hidden in the response handler.
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveShopExpandLimit(ProtocolService.ProtocolServiceBase service)
	{
		//受け取ったデータの取得
		var param = service.responseObject.param;

		expandData = new ShopData.ShopExpandLimitData(param);

		popupBase.SetActive(true);
		gameObject.SetActive(true);
		MonoSingleton<SceneManager>.instance.HideLoading();
		Init();
	}

	//初期状態表示
	public void Init()
	{
		//確認ビュー
		confirmView.Show(expandData, target);

		//完了後ビューOFF
		successResultView.Hide();
	}

	//初期状態に戻る
	public void ReturnInitialUI()
	{
		Init();
	}

	//拡張処理実行
	public void ExecExpand()
	{
		//更新前の値を保持
		beforeLimitNum = expandData.party_limit;

		//通信の処理
		var service = new ProtocolService.DefaultService();
		service.url = "shop/expand/exec/";
		// The target is sent as its integer enum value.
		service.request.param.Add("target", (int)target);
		service.onRecieveResponse += OnReceiveShopExpandExec;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveShopExpandExec(ProtocolService.ProtocolServiceBase service)
	{
		// UpdateData below overwrites expandData, so the success view takes the old limit from
		// beforeLimitNum, which ExecExpand saved before sending.
		MonoSingleton<SceneManager>.instance.HideLoading();

		//返答データの取得
		var param = service.responseObject.param;

		//最新データに更新
		expandData.UpdateData(param);

		//確認ビューOFF
		confirmView.Hide();

		//成功 失敗
		object success;
		// Success is decided by whether the "success" key is present, not by its value.
		if (param.TryGetValue("success", out success))
		{
			//成功時固有処理
			successResultView.Show(expandData, target, beforeLimitNum);

			//完了フラグを立てる
			isDoneExpand = true;
		}else{
			//石が足りなかったのでGotoShop
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.Show(string.Empty);
			// The handlers are set after Show: finishing the shop popup returns to the confirm
			// view through Init, and a stone reload redraws only the confirm view with the same
			// expandData.
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onFinish = ReturnInitialUI;
			MonoSingleton<ApplicationManager>.instance.gotoShopPopup.onReloadStone = () => confirmView.Show(expandData, target);
		}

	}

	//閉じるボタン
	public void OnClickCancel()
	{
		//パーティ編集に戻る
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.PartyExpandLimit);

		//拡張が行われていたら拡張完了の処理を呼ぶ
		if (isDoneExpand) 
		{
			// isDoneExpand is never reset here, so one success during the visit is enough to
			// trigger the callback.
			if (onExpandFinish != null) onExpandFinish();
		}
	}

	//各ビュー各
	[System.Serializable]
	class BaseView
	{
		[SerializeField] GameObject baseObject;

		public virtual void Show()
		{
			baseObject.SetActive(true);
		}

		public void Hide()
		{
			baseObject.SetActive(false);
		}
	}

	[System.Serializable]
	class ConfirmView : BaseView
	{
		[SerializeField] UILabel confirmDesc;
		[SerializeField] UILabel beforeStone;
		[SerializeField] UILabel afterStone;

		public void Show(ShopData.ShopExpandLimitData expandData, ShopExpandLimit.ExpandTarget target)
		{
			base.Show();

			//確認文言設定
			confirmDesc.text = Localization.Format("PARTY_LIMIT_EXPAND_CONFIRM_FORMAT",
													expandData.price
													,System.Environment.NewLine
													,EnumExtention.ToText(target));

			//魔石の設定
			int beforePayment = MonoSingleton<DataManager>.instance.playerData.coin;
			// "#,0" groups thousands, so 12345 shows as "12,345".
			beforeStone.text = beforePayment.ToString("#,0");
			// This can go negative: 100 coins at a price of 150 shows "-50".
			afterStone.text = (beforePayment - expandData.price).ToString("#,0");

			//魔石の色調整
			Color temp;
			// The colour is red when the balance would reach zero or below (coins ≤ price) and
			// yellow otherwise, so 150 coins at a price of 150 is red.
			if (ColorUtility.TryParseHtmlString((beforePayment <= expandData.price) ? "#FF0000" : "#FFFF00", out temp)) 
			{
				afterStone.color = temp;
			}                   	
		}
	}

	[System.Serializable]
	class SuccessResultView : BaseView
	{
		[SerializeField] UILabel successResultDesc;
		[SerializeField] UILabel beforeLimit;
		[SerializeField] UILabel afterLimit;

		[SerializeField] GameObject enableExpand;
		[SerializeField] GameObject disableExpand;

		public void Show(ShopData.ShopExpandLimitData expandData, ShopExpandLimit.ExpandTarget target, int beforeLimitNum)
		{
			base.Show();

			// Exactly one of the two objects is active, depending on whether the party limit can
			// still be expanded.
			enableExpand.SetActive(expandData.isEnableExpandParty);
			disableExpand.SetActive(!expandData.isEnableExpandParty);

			//確認文言設定
			successResultDesc.text = Localization.Format("PARTY_LIMIT_EXPANDED_FORMAT"
															,EnumExtention.ToText(target)
															,System.Environment.NewLine);

			beforeLimit.text = beforeLimitNum.ToString("#,0");
			afterLimit.text = expandData.party_limit.ToString("#,0");
		}
	}
}
