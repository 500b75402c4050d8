/*
 * Shows the alert scene for a failed protocol request, or a plain caution when no request is
 * passed in. OnStartScene reads the boot parameter. For a protocol service, InitView turns on one
 * dialog view by result code and fills it from the response; otherwise the caution uses the static
 * title and description. The loading overlay's state is saved before it is hidden, and retry and
 * confirm restore it when they resend the saved service. Cancel and Confirm set onDoneHook, which
 * makes Home and Close switch or remove scenes through OnDoneCanceled.
 */
using System.Collections.Generic;
using UnityEngine;

public class Alert : MonoBehaviour {

	/// <summary>
	/// Read by OnStartScene when no service is passed, and reset to empty by OnPressClose, so a
	/// caution's text lasts until it is closed.
	/// </summary>
	public static string cautionTitle = string.Empty;
	public static string cautionDesc = string.Empty;

	public GameObject main;

	[SerializeField]
	private GameObject caution;
	[SerializeField]
	private GameObject invalidVersionView;
	[SerializeField]
	private GameObject invalidDataVersionView;
	[SerializeField]
	private GameObject dataLoadErrorView;
	[SerializeField]
	private GameObject busyView;
	[SerializeField]
	private GameObject cancelView;
	[SerializeField]
	private GameObject confirmView;
	[SerializeField]
	private GameObject errorCodeView;
	[SerializeField]
	private GameObject maintenaunceView;
	[SerializeField]
	private GameObject sessionTimeoutView;
	[SerializeField]
	private GameObject requestTimeoutView;

	[SerializeField]
	private UILabel errorCodeLabel;
	[SerializeField]
	private UILabel errorDescLabel;
	[SerializeField]
	private UITable errorLabelTable;

	[SerializeField]
	private UILabel mainteTitleLabel;
	[SerializeField]
	private UILabel mainteTimeLabel;
	[SerializeField]
	private UILabel mainteDescLabel;
	[SerializeField]
	private UILabel mainteNoTimeLabel;

	[SerializeField]
	private GameObject noRetry;
	[SerializeField]
	private GameObject retryable;

	[SerializeField]
	private UILabel cancelTitle;
	[SerializeField]
	private UILabel cancelMessage;

	[SerializeField]
	private UILabel confirmTitle;
	[SerializeField]
	private UILabel confirmMessage;
	[SerializeField]
	private UILabel confirmOKLabel;
	[SerializeField]
	private UILabel confirmCancelLabel;

	[SerializeField]
	private UILabel cautionTitleLabel;
	[SerializeField]
	private UILabel cautionDescLabel;

	[SerializeField]
	private UILabel errorTitle;
	[SerializeField]
	private UILabel errorTitleComment;

	/// <summary>
	/// Switches the two button groups in opposite ways; the getter reads only the retryable group's
	/// own active flag.
	/// </summary>
	private bool isRetryable {
		get {
			return this.retryable.activeSelf;
		}

		set {
			this.noRetry.SetActive(!value);
			this.retryable.SetActive(value);
		}
	}

	/// <summary>
	/// Kept so OnPressRetry and OnConfirmOK can resend the same request; nextScene and remvScene
	/// stay None unless a Cancel or Confirm response supplies them.
	/// </summary>
	private ProtocolService.ProtocolServiceBase service;
	private SceneId nextScene = SceneId.None;
	private SceneId remvScene = SceneId.None;
	/// <summary>
	/// Snapshot of the loading overlay taken at scene start, with lastTrans and lastType valid only
	/// when isLoading is true.
	/// </summary>
	private bool isLoading;
	private bool lastTrans;
	private Loading.TYPE lastType;

	public delegate void OnCloseCaution();
	/// <summary>
	/// Run at most once: OnPressClose invokes it and then clears it.
	/// </summary>
	public static OnCloseCaution onCloseCaution;

	private delegate void OnDoneHookCallback();
	/// <summary>
	/// Set only for Cancel and Confirm; while set, both Home and Close run it instead of their
	/// usual behaviour.
	/// </summary>
	private OnDoneHookCallback onDoneHook;

	/// <summary>
	/// Hides the caution, main and several dialog views at load, so InitView only has to switch on
	/// the view it picks.
	/// </summary>
	void Awake() {
		this.caution.SetActive(false);
		this.invalidVersionView.SetActive(false);
		this.errorCodeView.SetActive(false);
		this.maintenaunceView.SetActive(false);
		this.sessionTimeoutView.SetActive(false);
		this.requestTimeoutView.SetActive(false);
		this.main.gameObject.SetActive(false);
	}

	void OnStartScene (object bootParam) {
		this.main.gameObject.SetActive(true);
		this.service = bootParam as ProtocolService.ProtocolServiceBase;
		// The loading state is read before HideLoading, so retry and confirm can bring back the
		// same overlay.
		this.isLoading = MonoSingleton<SceneManager>.instance.isLoadingActive;
		if (this.isLoading) {
			this.lastTrans = MonoSingleton<SceneManager>.instance.lastLoadingTrans;
			this.lastType = MonoSingleton<SceneManager>.instance.lastLoadingType;
		}
		MonoSingleton<SceneManager>.instance.HideLoading();

		if (this.service != null) {
			this.InitView(service);
		} else {
			this.isRetryable = false;
			this.caution.SetActive (true);
			this.cautionTitleLabel.text = Alert.cautionTitle;
			// The description is wrapped in a colour tag that `[-]` closes.
			this.cautionDescLabel.text = string.Format("[4C1D00]{0}[-]", Alert.cautionDesc);
			// After isRetryable = false shows noRetry, this hides it again, so the caution shows
			// neither button group.
			this.noRetry.SetActive(false);
		}

		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.AnnounceWebView);
	}

	/// <summary>
	/// Chooses the view from service.resultCode, and most cases mark the dialog non-retryable. Only
	/// RequestTimeout allows retry, while AssetTimeout shares its view without retry.
	/// </summary>
	void InitView(ProtocolService.ProtocolServiceBase service) {
		var responseParam = service.responseObject.param;
		object val;
		switch(service.resultCode) {
			case ProtocolResultCode.Maintenance:
			case ProtocolResultCode.SessionTimeout:
			case ProtocolResultCode.NotFoundMasterData:
			case ProtocolResultCode.FailedLoadAssetBundle:
			case ProtocolResultCode.InvalidVersion: {
				// The shared case block branches on the result code again, and each branch turns
				// on its own view.
				if (service.resultCode == ProtocolResultCode.Maintenance) {
					this.maintenaunceView.SetActive(true);
					this.isRetryable = false;
					string mainteTime_Start = string.Empty;
					string mainteTime_End = string.Empty;
					if (responseParam.TryGetValue("header", out val)) {
						var headerParam = val as IDictionary<string, object>;

						if (headerParam.TryGetValue("mainte_title", out val)) {
							this.mainteTitleLabel.text = val.ToString();
						}

						string mainteDetail = string.Empty;
						if (headerParam.TryGetValue("mainte_desc", out val)) {
							mainteDetail = val.ToString();
						}

						// The period is shown only when mainte_notime_flg is present and parses to
						// 0. A missing flag or any other value puts the description in the no-time
						// label.
						if (headerParam.TryGetValue("mainte_notime_flg", out val) && int.Parse(val.ToString()) == 0) {
							if (headerParam.TryGetValue("mainte_start", out val)) {
								// The field is cast to object[] for the format items: the first is
								// padded to four digits, and the other four to two digits each.
								mainteTime_Start = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}", val as object[]);
							}
							if (headerParam.TryGetValue("mainte_end", out val)) {
								mainteTime_End = string.Format("{0:0000}/{1:00}/{2:00} {3:00}:{4:00}", val as object[]);
							}
							this.mainteTimeLabel.text = Localization.Format("CMN_PERIOD_FORMAT", mainteTime_Start, mainteTime_End);
							this.mainteDescLabel.text = mainteDetail;
							this.mainteTimeLabel.gameObject.SetActive(true);
							this.mainteNoTimeLabel.gameObject.SetActive(false);
						}
						else {
							this.mainteNoTimeLabel.text = mainteDetail;
							this.mainteTimeLabel.gameObject.SetActive(false);
							this.mainteNoTimeLabel.gameObject.SetActive(true);
						}
					}

				} else if (service.resultCode == ProtocolResultCode.SessionTimeout) {
					this.sessionTimeoutView.SetActive(true);
					this.isRetryable = false;

				} else if (service.resultCode == ProtocolResultCode.NotFoundMasterData) {
					this.invalidDataVersionView.SetActive(true);
					this.isRetryable = false;

				} else if (service.resultCode == ProtocolResultCode.FailedLoadAssetBundle) {
					this.dataLoadErrorView.SetActive(true);
					this.isRetryable = false;

				} else if (service.resultCode == ProtocolResultCode.InvalidVersion) {
					this.invalidVersionView.SetActive(true);
					this.isRetryable = false;
				}
				break;
			}

			case ProtocolResultCode.InvalidDataVersion: {
				this.invalidDataVersionView.SetActive(true);
				this.isRetryable = false;
				break;
			}

			case ProtocolResultCode.RequestTimeout: {
				this.requestTimeoutView.SetActive(true);
				this.isRetryable = true;
				break;
			}

			case ProtocolResultCode.AssetTimeout: {
				this.requestTimeoutView.SetActive(true);
				this.isRetryable = false;
				break;
			}

			case ProtocolResultCode.Busy: {
				this.busyView.SetActive(true);
				this.isRetryable = false;
				break;
			}

			case ProtocolResultCode.Cancel: {
				if (responseParam.TryGetValue("title", out val)) {
					this.cancelTitle.text = val.ToString();
				}
				if (responseParam.TryGetValue("msg", out val)) {
					this.cancelMessage.text = val.ToString();
				}
				if (responseParam.TryGetValue("next", out val)) {
					// Numeric scene ids are parsed and cast to SceneId for OnDoneCanceled to use
					// later.
					this.nextScene = (SceneId)int.Parse(val.ToString());
				}
				if (responseParam.TryGetValue("remv", out val)) {
					this.remvScene = (SceneId)int.Parse(val.ToString());
				}
				// With no message text, the title falls back to a localized unexpected-error
				// string.
				if (string.IsNullOrEmpty(this.cancelMessage.text)) {
					this.cancelTitle.text = Localization.Get("ALERT_UNEXPECTED_ERROR");
				}

				// Routes Home and Close through OnDoneCanceled, so any next or remv scene ids are
				// honoured.
				this.onDoneHook = OnDoneCanceled;
				this.cancelView.SetActive(true);
				this.isRetryable = false;
				break;
			}

			case ProtocolResultCode.Confirm: {
				if (responseParam.TryGetValue("title", out val)) {
					this.confirmTitle.text = val.ToString();
				}
				if (responseParam.TryGetValue("msg", out val)) {
					this.confirmMessage.text = val.ToString();
				}
				if (responseParam.TryGetValue("oktxt", out val)) {
					this.confirmOKLabel.text = val.ToString();
				}
				if (responseParam.TryGetValue("notxt", out val)) {
					this.confirmCancelLabel.text = val.ToString();
				}
				if (responseParam.TryGetValue("next", out val)) {
					this.nextScene = (SceneId)int.Parse(val.ToString());
				}
				if (responseParam.TryGetValue("remv", out val)) {
					this.remvScene = (SceneId)int.Parse(val.ToString());
				}
				if (string.IsNullOrEmpty(this.confirmMessage.text)) {
					this.confirmTitle.text = Localization.Get("ALERT_IS_IT_OK");
				}

				// Confirm uses the same hook, so closing without OK follows the response's next
				// and remv ids.
				this.onDoneHook = OnDoneCanceled;
				this.confirmView.SetActive(true);
				this.isRetryable = false;
				// Hides the no-retry group as well, so only the confirm view's own buttons remain.
				this.noRetry.SetActive(false);
				break;
			}
			default: {
				// Chooses the title and comment from the service's error code. "1001" and "9999"
				// get their own keys; an empty or any other code gets the unexpected-error texts.
				string errorCode = service.errorCode;
				if (string.IsNullOrEmpty(errorCode)) {
					this.errorTitle.text = Localization.Get("ALERT_UNEXPECTED_ERROR");
					this.errorTitleComment.text = Localization.Get("ALERT_INQUIRY_ERRORCODE");
				}
				else {
					switch (errorCode) {
						case "1001": {
							this.errorTitle.text = Localization.Get("ALERT_NETWORK_ERROR");
							this.errorTitleComment.text = Localization.Get("ALERT_NETWORK_COMMENT");
							break;
						}
						case "9999": {
							this.errorTitle.text = Localization.Get("ALERT_APPLICATION_ERROR");
							this.errorTitleComment.text = Localization.Get("ALERT_APPLICATION_COMMENT");
							break;
						}
						default: {
							this.errorTitle.text = Localization.Get("ALERT_UNEXPECTED_ERROR");
							this.errorTitleComment.text = Localization.Get("ALERT_INQUIRY_ERRORCODE");
							break;
						}
					}
				}

				this.errorCodeView.gameObject.SetActive(true);
				// The label starts with the service's code, and a header errorcode overwrites it
				// if present.
				this.errorCodeLabel.text = Localization.Format("ALERT_ERRORCODE_FORMAT", service.errorCode);
				if (responseParam.TryGetValue("header", out val)) { 
					var headerParam = val as IDictionary<string, object>;
					if (headerParam.TryGetValue("errorcode", out val)) {
						this.errorCodeLabel.text = Localization.Format("ALERT_ERRORCODE_FORMAT", val.ToString());
					}
					if (headerParam.TryGetValue("errordesc", out val)) {
						// The description label is shown only when the text is non-empty.
						this.errorDescLabel.gameObject.SetActive(val.ToString().Length > 0);
						this.errorDescLabel.text = val.ToString();
					}
					else {
						this.errorDescLabel.gameObject.SetActive(false);
					}
					// Lays the table out again after label visibility changes, so hidden rows
					// leave no gap.
					this.errorLabelTable.Reposition();
				}
				this.isRetryable = false;
				break;
			}
		}
	}

	/// <summary>
	/// Removes remvScene first, then changes to nextScene. If both are None, only the alert scene
	/// itself is removed.
	/// </summary>
	void OnDoneCanceled() {
		if (this.remvScene != SceneId.None) {
			MonoSingleton<SceneManager>.instance.RemoveScene(remvScene);
		}
		if (nextScene != SceneId.None) {
			MonoSingleton<SceneManager>.instance.ChangeScene(nextScene);
		} 
		else {
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Alert);
		}
	}

	//リトライ
	public void OnPressRetry() {
		// Raw requests are resent unchanged. Other requests clear the service's isLoading flag
		// before they are resent, and the overlay is shown again if it was visible when the alert
		// opened.
		if (service.isRawRequest) {
			ProtocolManager.RawRequest(service);
		}
		else {
			this.service.isLoading = false;
			ProtocolManager.Request(this.service);
			if (this.isLoading) {
				MonoSingleton<SceneManager>.instance.ShowLoading(this.lastTrans, this.lastType);
			}
		}
		// The alert removes itself in both cases.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Alert);
	}

	//終了
	public void OnPressHome() {
		// The hook comes first, then the invalid-version store link; any other case returns to the
		// title scene.
		if (this.onDoneHook != null) {
			this.onDoneHook();
		} 
		else if (this.invalidVersionView.activeSelf) {
			Application.OpenURL(MonoSingleton<SystemSetting>.instance.androidMarketUrl);
		}
		else {
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Title);
		}
	}

	//警報閉じる
	public void OnPressClose() {
		// The caution texts are cleared before the hook check, so they reset even when the hook
		// handles the close.
		Alert.cautionTitle = string.Empty;
		Alert.cautionDesc = string.Empty;

		if (this.onDoneHook != null) {
			this.onDoneHook();
			return;
		}
		if (Alert.onCloseCaution != null) {
			Alert.onCloseCaution();
			Alert.onCloseCaution = null;
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Alert);
	}

	//確認アラート
	public void OnConfirmOK() {
		// Marks the resent request as confirmed. The check keeps a second confirm from adding the
		// key twice.
		if (!this.service.requestObject.param.ContainsKey("_confirm_")) {
			this.service.requestObject.param.Add("_confirm_", "1");
		}
		this.service.isLoading = false;
		if (this.isLoading) {
			MonoSingleton<SceneManager>.instance.ShowLoading(this.lastTrans, this.lastType);
		}
		// The request counter is raised for this service before it is sent again.
		MonoSingleton<ProtocolManager>.instance.IncRequestCounter(service);
		ProtocolManager.Request(this.service);
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Alert);
	}

}
