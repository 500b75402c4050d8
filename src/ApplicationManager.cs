using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Application-wide state and the default handlers of protocol answers: a failed request opens the
/// Alert scene with the service, which shows its error and offers a retry or a return to the title.
/// The shop popup and the header refresh are in ApplicationManager.Shop.cs and ApplicationManager.Header.cs.
/// </summary>
public partial class ApplicationManager : MonoSingleton<ApplicationManager>
{
	private static string _language;
	private static string _platform;

	/// <summary>The device language's name, e.g. "Japanese" or "English".</summary>
	public static string language
	{
		get { return _language ?? (_language = Application.systemLanguage.ToString()); }
	}

	/// <summary>The store platform the assets and purchases are for: "iOS" or "Android".</summary>
	public static string platform
	{
		get { return _platform ?? (_platform = Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android"); }
	}

	/// <summary>Forgets the language and platform read so far; they are read again on next use.</summary>
	public static void Reset()
	{
		_language = null;
		_platform = null;
	}

	/// <summary>Stands for the tap mark shown where a button is tapped.</summary>
	[SerializeField] private GameObject tapMark;

	public bool enableMultiTouch
	{
		get { return Input.multiTouchEnabled; }
		set { Input.multiTouchEnabled = value; }
	}

	/// <summary>Default receiver of a successful answer: the player's data it carries is kept and shown in the header.</summary>
	public void OnRecieveResponse(ProtocolService.ProtocolServiceBase service)
	{
		object p;
		if (service.responseObject.param.TryGetValue("player", out p))
		{
			MonoSingleton<DataManager>.instance.SetPlayerData(p as IDictionary<string, object>);
			ShowPlayerInHeader();
		}
	}

	// In ApplicationManager.Header.cs.
	partial void ShowPlayerInHeader();

	/// <summary>Default receiver of a failed request: the Alert scene shows it.</summary>
	public void OnRecieveResponseError(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert, service);
	}

	/// <summary>Install attribution comes from the AppsFlyer plug-in, which has none here: nothing is sent.</summary>
	public void SendAppsFlyerConvesionData()
	{
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("AppsFlyer conversion data: none");
	}

	/// <summary>The advertising id comes from the device, which has none here: nothing is sent.</summary>
	public void SendAdvertisementID()
	{
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("Advertisement ID: none");
	}

	/// <summary>The push notification token comes from the device's push service, which has none here: nothing is sent.</summary>
	public void RequestRefreshToken()
	{
		MonoSingleton<CommonDebugWindow>.instance.AddMessage("Push token: none");
	}

	public void ShowButtonTapMark(Transform target)
	{
		if (tapMark == null || target == null) return;
		tapMark.transform.position = target.position;
		tapMark.SetActive(false);
		tapMark.SetActive(true);
	}
}
