/*
 * Runs the rate battle home panel. It loads the player's rate info and the listed users, queues
 * the needed assets, and once loaded fills the user rows, labels, navigator character and
 * background animation. On a "reload" parameter it first requests fresh data, which arrives in
 * OnReceiveProtocol and then goes through the same LoadAsset path. The buttons open popups, switch
 * content, or request matching. A matching error whose code is RESULT leads, after its popup
 * closes, to a result request and the result popup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RateBattle
{
public class RateBattleHome : BattlePanel
{
	/// <summary>
	/// Fixed pool of rows; rows beyond the number of users are hidden in OnActive.
	/// </summary>
	[SerializeField]List<RankItem> users = new List<RankItem>();
	[SerializeField]AssetBundleLoader loader;
	[SerializeField]ErrorPopup errorPopup;
	[SerializeField]RateBattleResult resultPopup;
	[SerializeField]RateBattleTopUser topUserPopup;
	[SerializeField]RateBattleReward rewardPopup;
	[SerializeField]RateBattleRecordDetail recordPopup;
	[SerializeField]UILabel rankLabel;
	[SerializeField]UILabel rateLabel;
	[SerializeField]UISprite stageSprite;
	[SerializeField]UILabel stageLabel;
	[SerializeField]UILabel infoLabel;
	[SerializeField]ColosseumNavi naviChar;
	[SerializeField]SpineUtility spineEffect;
	[SerializeField]UILabel swinsInfoLabel;
	[SerializeField]UIBalloon balloon;
	[SerializeField]TutorialGuide tutorialGuide;
	CharacterIconAsset iconAsset;
	/// <summary>
	/// Kept from the matching response so OnErrorPopupClosed can decide whether a pending result
	/// must be fetched.
	/// </summary>
	RCODE resultCode;
	/// <summary>
	/// True at start and after a reload; cleared once the guide starts, so later loads stop queuing
	/// guide assets.
	/// </summary>
	bool isFirstGuide = true;

	/// <summary>
	/// Returns false on both paths. OnLoadAsset hides the loading indicator and calls OnShowReady.
	/// </summary>
	public override bool IsReady()
	{
		string msg = fparam as string;
		if( msg == "reload" ) {
			isFirstGuide = true;
			parent.RequestRateBattle(OnReceiveProtocol);
			MonoSingleton<SceneManager>.instance.ShowLoading(true);
			return false;
		}
		LoadAsset();
		return false;
	}

	public void OnReceiveProtocol( ProtocolService.ProtocolServiceBase service )
	{
		// battleData must be replaced before LoadAsset, which reads its users, navigator and guide
		// dictionary.
		battleData = new RateBattleData(service.responseObject.param);
		balloon.text = battleData.rateinfo.fukidashi;
		LoadAsset();
	}

	void LoadAsset()
	{
		// The icon asset is created once and reused across reloads, while the loader's queue is
		// cleared on every call.
		if( iconAsset == null ) {
			iconAsset = new CharacterIconAsset(loader);
		}
		loader.Clear();
		foreach( UserData data in battleData.users ) {
			// Users with favorite mid 0 have no icon to queue.
			if( data.favorite.mid != 0 ) {
				iconAsset.AddLoadMasterId(data.favorite.mid);
			}
		}
		if( battleData.navi_id != 0 ) {
			naviChar.AddAssets(loader, battleData.navi_id, battleData.action);
		}
		loader.Add("ratebattle/bghome");
		if( isFirstGuide ) {
			tutorialGuide.ParseFirstGuide(loader,battleData.dic);
		}
		loader.Load(true);
	}

	public override void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		OnShowReady();
	}

	public override void OnActive()
	{
		MonoSingleton<SceneManager>.instance.HideLoading();
		if (!string.IsNullOrEmpty(battleData.navi_pos))
		{
			// X is fixed at -180. navi_pos must hold an integer string, since int.Parse throws
			// otherwise.
			naviChar.transform.localPosition = new Vector3(-180.0f, int.Parse(battleData.navi_pos));
		}
		naviChar.LoadAssets(loader, "001");
		naviChar.AddVoiceAssets(loader, battleData.action);
		naviChar.SetActions(battleData.action);
		spineEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("ratebattle/bghome", "motion"), loader));
		spineEffect.SetAnimation("UIback", true);
		spineEffect.sortingOrder = 1;

		// Each row gets the shared icon asset before its data. For example, with 5 rows and 3
		// users, rows 0 to 2 are filled and rows 3 and 4 are hidden.
		for( int i = 0; i < users.Count; i++ ) {
			users[i].asset = iconAsset;
			if( i < battleData.users.Count ) {
				users[i].gameObject.SetActive(true);
				users[i].data = battleData.users[i];
				users[i].onClick = OnPressItem;
			} else {
				users[i].gameObject.SetActive(false);
			}
		}
		// A rank or rate of zero or less is shown as "--".
		rankLabel.text = battleData.rateinfo.rank <= 0 ? string.Format(Localization.Get("RATE_BTL_RANKFORMAT"), "--") : string.Format(Localization.Get("RATE_BTL_RANKFORMAT"), battleData.rateinfo.rank);
		rateLabel.text = battleData.rateinfo.rate <= 0 ? "--" : battleData.rateinfo.rate.ToString();
		infoLabel.text = battleData.rateinfo.info;
		RankItem.SetStage(stageSprite, stageLabel, battleData.rateinfo.stage);
		if( !string.IsNullOrEmpty(battleData.swin_info) ) {
			swinsInfoLabel.text = battleData.swin_info;
		} else {
			swinsInfoLabel.gameObject.SetActive(false);
		}

		// Needs both the local flag and the guide's own flag, and clears the local one so later
		// activations skip the guide until a reload.
		if( isFirstGuide && tutorialGuide.isFirstGuide ) {
			isFirstGuide = false;
			tutorialGuide.OnLoadFirstGuide(loader);
			tutorialGuide.StartFirstGuide(0,false);
		}
	}

	private void OnPressItem( RankItem item )
	{
		// プロフィール
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, item.data.uid);
	}
	/// <summary>
	/// Dispatches on the pressed object's name; unknown names do nothing.
	/// </summary>
	public void OnPressButton( GameObject go )
	{
		switch( go.name ) {
			// 試合を開始する
		case "matching":{
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "rate/matching/";
				service.onRecieveResponse = OnReceiveMatchingProtocol;
				// The service's own loading display is off; the panel shows it here and hides it
				// in OnReceiveMatchingProtocol.
				service.isLoading = false;
				ProtocolManager.Request(service);
				MonoSingleton<SceneManager>.instance.ShowLoading(true);
			} break;
			// 現在のチーム詳細
		case "detail": {
				recordPopup.Show();
			} break;
		case "topbattle":{
				// Same history content as "history", with "top" passed as an extra parameter.
				SetContent( CONTENT.HISTORY, "top" );
			} break;
		case "history": {
				SetContent( CONTENT.HISTORY );
			} break;
			// プレイヤーランキング
		case "ranking":{
				topUserPopup.Show();
			} break;
			// ランキング報酬
		case "reward":{
				rewardPopup.Show();
			} break;
			// 説明
		case "rule":
		{
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Tips,new Tips.BootParam(Tips.CONTENT.RATEBATTLE));
		} break;
		}
	}
	public void OnReceiveMatchingProtocol( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		battleStatus = new BattleStatus(service.responseObject.param);
		resultCode = battleStatus.rcode;
		// 今戦うとき
		if( resultCode == RCODE.NONE ) {
			SetContent(CONTENT.ROOM);
		} else {
			// The popup's close handler decides whether a pending result must be fetched.
			errorPopup.Show(battleStatus.err_info, OnErrorPopupClosed);
		}
	}
	private void OnErrorPopupClosed( object obj )
	{
		// RCODE.RESULTなら結果が保留中なので、もう一度結果通知へ
		if( resultCode == RCODE.RESULT ) {
			// Any code other than RESULT does nothing further once the popup closes.
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "rate/result/";
			service.onRecieveResponse = OnReceiveResultProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true);
		}
	}
	public void OnReceiveResultProtocol( ProtocolService.ProtocolServiceBase service )
	{
		MonoSingleton<SceneManager>.instance.HideLoading();

		battleResult = new BattleResult(service.responseObject.param);
		// When the result popup finishes, OnResultFinished hides the header and footer.
		resultPopup.Show(battleResult.result, OnResultFinished);
	}
	public void OnResultFinished( string name )
	{
		MonoSingleton<SceneManager>.instance.ShowHeader(false);
		MonoSingleton<SceneManager>.instance.ShowFooter(false);
	}
}
}
