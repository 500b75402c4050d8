/*
 * Runs the main companion screen, which loads the character data, background and voices and then
 * shows the current miko with her mission hearts and buttons. IsReady sends the first request,
 * OnReceiveProtocol queues every bundle, and OnLoadAsset reports readiness before OnActive sets up
 * the scene. Picking another miko from the list unloads the old assets, requests again with that
 * mid and finishes through onComplete. The select button changes the navigator through its own
 * request, and the heart, profile, present and condition popups are opened from button handlers.
 * dranonexData and selectChara.data are the state these paths share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{
	public class DranonexTop : DranonexPanel
	{
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private UITexture bgTexture;

		[SerializeField]
		private SelectChara selectChara;

		[SerializeField]
		private SelectBtn selectBtn;

		[SerializeField]
		private ProfileBtn profileBtn;

		[SerializeField]
		private ZoomBtn zoomBtn;

		[SerializeField]
		private List<DranonexHeart> hearts = new List<DranonexHeart> ();

		[SerializeField]
		private DranonexSelectPopup selectPopup;

		[SerializeField]
		private DranonexPresentDescPopup descPopup;

		[SerializeField]
		private DranonexPresentDetailPopup detailPopup;

		[SerializeField]
		private DranonexConditionPopup conditionPopup;

		[SerializeField]
		private DranonexProfilePopup profilePopup;

		[SerializeField]
		private DranonexConfirmPopup confirmPopup;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel bywordLabel;

		[SerializeField]
		private GameObject presentButtonFilter;

		[SerializeField]
		private DranonexMissionPopup missionPopup;

		[SerializeField]
		private DranonexPresentPopup presentPopup;

		[SerializeField]
		private GameObject openingMask;

		[SerializeField]
		private TutorialGuide tutorialGuide;

		private DranonexData dranonexData;

		/// <summary>
		/// Set only while a character switch is loading, and cleared by OnCompleteReload.
		/// </summary>
		private OnCompleteCallback onComplete;

		private delegate void OnCompleteCallback ();

		private void Awake ()
		{
			// Callbacks are wired once here, and every heart shares OnPressHeart, which receives
			// the tapped heart.
			selectBtn.onTap = OnTapSelect;
			profileBtn.onTap = OnTapProfile;
			zoomBtn.onTap = OnTapZoom;
			using (List<DranonexHeart>.Enumerator enumerator = hearts.GetEnumerator ()) {
				while (enumerator.MoveNext ()) {
					DranonexHeart current = enumerator.Current;
					current.onTap = OnPressHeart;
				}
			}
			selectPopup.onSelect = OnChangeSelect;
			descPopup.onTapDetail = OnOpenPresentDetail;
		}

		/// <summary>
		/// Always returns false after sending the request. Readiness is signalled later by
		/// OnShowReady inside OnLoadAsset.
		/// </summary>
		public override bool IsReady ()
		{
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService ();
			defaultService.url = "dranonex/";
			defaultService.onRecieveResponse += OnReceiveProtocol;
			defaultService.request.param.Add ("mid", 0);
			defaultService.isLoading = false;
			ProtocolManager.Request (defaultService);
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
			return false;
		}

		public void OnReceiveProtocol (ProtocolService.ProtocolServiceBase service)
		{
			dranonexData = new DranonexData (service.responseObject.param);
			// The filter is active when present_num is 0 or less. OnPressPresent then opens the
			// description popup instead of the present list.
			presentButtonFilter.SetActive (dranonexData.present_num <= 0);
			loader.Clear ();
			loader.Add ("dranonex/bg/1");
			foreach (MikoInfo mikoInfo in dranonexData.miko_list) {
				// Each miko adds her navi bundle, for example mid 12 gives
				// "quest/navi/navi_char_12", plus one voice bundle for each action that exists.
				loader.Add ("quest/navi/navi_char_" + mikoInfo.mid.ToString ());
				foreach (ColosseumData.NaviAction naviAction in mikoInfo.naviActions) {
					loader.Add ("voice/" + naviAction.voice);
				}
				if (mikoInfo.selAction != null) {
					loader.Add ("voice/" + mikoInfo.selAction.voice);
				}
				if (mikoInfo.profAction != null) {
					loader.Add ("voice/" + mikoInfo.profAction.voice);
				}
				if (mikoInfo.heartAction != null) {
					loader.Add ("voice/" + mikoInfo.heartAction.voice);
				}
			}
			if (dranonexData.openingAction != null) {
				loader.Add ("voice/" + dranonexData.openingAction.voice);
			}
			// The tutorial guide reads the same reply and can queue its own assets before the
			// single Load call.
			tutorialGuide.ParseFirstGuide (loader, service.responseObject.param);
			loader.Load (true);
		}

		/// <summary>
		/// Mirrors the Add calls in OnReceiveProtocol. It must run while dranonexData still holds
		/// the old list, before the reply replaces it.
		/// </summary>
		private void UnloadNaviAsset ()
		{
			foreach (MikoInfo mikoInfo in dranonexData.miko_list) {
				loader.Unload ("quest/navi/navi_char_" + mikoInfo.mid.ToString ());
				foreach (ColosseumData.NaviAction naviAction in mikoInfo.naviActions) {
					loader.Unload ("voice/" + naviAction.voice);
				}
				if (mikoInfo.selAction != null) {
					loader.Unload ("voice/" + mikoInfo.selAction.voice);
				}
				if (mikoInfo.profAction != null) {
					loader.Unload ("voice/" + mikoInfo.profAction.voice);
				}
				if (mikoInfo.heartAction != null) {
					loader.Unload ("voice/" + mikoInfo.heartAction.voice);
				}
			}
			if (dranonexData.openingAction != null) {
				loader.Unload ("voice/" + dranonexData.openingAction.voice);
			}
		}

		public void OnLoadAsset ()
		{
			// The tutorial assets are handed over before readiness is reported, so that
			// StartFirstGuide can use them.
			tutorialGuide.OnLoadFirstGuide (loader, false);
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.HideLoading (0f, false);
			OnShowReady ();
			if (tutorialGuide.isFirstGuide) {
				tutorialGuide.StartFirstGuide (0);
			}
			// This is non-null only after a list selection, so the first load does not run it.
			if (onComplete != null) {
				onComplete ();
			}
		}

		public override void OnActive ()
		{
			// Uses the same bundle key queued in OnReceiveProtocol.
			bgTexture.mainTexture = (loader.LoadObject ("dranonex/bg/1", "tex") as Texture2D);
			SetCharacter ();
			if (dranonexData.openingAction != null) {
				openingMask.SetActive (true);
				// Invoked by method name after 0.3 seconds. The mask blocks input until
				// OnFinishedOpeningAnimation turns it off.
				Invoke ("OpeningAnimation", 0.3f);
			}
		}

		private void SetCharacter ()
		{
			foreach (MikoInfo mikoInfo in dranonexData.miko_list) {
				// Selected flags are recomputed from dranonexData.mid on every setup.
				mikoInfo.selected = (mikoInfo.mid == dranonexData.mid);
			}
			selectChara.loader = loader;
			// Always displays the first entry of miko_list, so the list must not be empty.
			selectChara.Init (dranonexData.miko_list [0], "Back");
			selectChara.data.isHeartAction = (selectChara.data.heartAction != null);
			UpdateControl ();
			selectChara.active = true;
			if (selectChara.isEnable) {
				selectChara.PopupAnimation ();
			}
		}

		private void OpeningAnimation ()
		{
			string voice = dranonexData.openingAction.voice;
			// The clip is loaded from bundle "voice/" plus the name, with the asset also named by
			// the voice, and is registered before the action plays.
			AudioClip clip = loader.LoadObject ("voice/" + voice, voice) as AudioClip;
			selectChara.naviChara.AddVoiceClip (voice, clip);
			selectChara.naviChara.PlaySingleAction (dranonexData.openingAction, OnFinishedOpeningAnimation);
		}

		private void OnFinishedOpeningAnimation ()
		{
			openingMask.SetActive (false);
		}

		private void ChangeNavi ()
		{
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService ();
			defaultService.url = "dranonex/navi/change/";
			defaultService.onRecieveResponse += OnReceiveChangeProtocol;
			// The mid is sent as a string here, while IsReady and OnChangeSelect send it as a
			// number.
			defaultService.request.param.Add ("mid", selectChara.data.mid.ToString ());
			defaultService.isLoading = false;
			ProtocolManager.Request (defaultService);
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
		}

		public void OnReceiveChangeProtocol (ProtocolService.ProtocolServiceBase service)
		{
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.HideLoading (0f, false);
			DranonexNaviChangeData dranonexNaviChangeData = new DranonexNaviChangeData (service.responseObject.param);
			// The reply's mid becomes the selected one. UpdateControl then sees the shown miko as
			// selected and sets the select button to SELECTED.
			dranonexData.mid = dranonexNaviChangeData.mid;
			foreach (MikoInfo mikoInfo in dranonexData.miko_list) {
				mikoInfo.selected = (mikoInfo.mid == dranonexData.mid);
			}
			UpdateControl ();
			selectChara.PlaySelectAction ();
		}

		/// <summary>
		/// Refreshes the hearts, buttons and labels from selectChara.data. A miko that is not
		/// enabled always gets DISABLED, whatever her selected flag.
		/// </summary>
		private void UpdateControl ()
		{
			for (int i = 0; i < hearts.Count; i++) {
				DranonexHeart dranonexHeart = hearts [i];
				if (i < selectChara.data.mission_list.Count) {
					dranonexHeart.enabled = true;
					dranonexHeart.info = selectChara.data.mission_list [i];
				} else {
					dranonexHeart.enabled = false;
				}
			}
			if (selectChara.isEnable) {
				if (selectChara.data.selected) {
					selectBtn.status = SelectBtn.STATUS.SELECTED;
				} else {
					selectBtn.status = SelectBtn.STATUS.SELECTABLE;
				}
			} else {
				selectBtn.status = SelectBtn.STATUS.DISABLED;
			}
			profileBtn.enabled = selectChara.isEnable;
			nameLabel.text = selectChara.data.name;
			bywordLabel.text = selectChara.data.byword;
		}

		public void OnPressHeart (DranonexHeart heart)
		{
			heart.selected = true;
			heart.glow = false;
			// The mission popup gets the tapped heart's mission number, and its result comes back
			// in OnMissionCallback.
			missionPopup.Show (selectChara.data, heart.info.no, OnMissionCallback);
			selectChara.PlayHeartAction ();
		}

		public void OnMissionCallback (object obj)
		{
			// Every heart is deselected, even when the popup returns no MikoInfo.
			using (List<DranonexHeart>.Enumerator enumerator = hearts.GetEnumerator ()) {
				while (enumerator.MoveNext ()) {
					enumerator.Current.selected = false;
				}
			}
			MikoInfo mikoInfo = obj as MikoInfo;
			if (mikoInfo != null) {
				// Replaces the shown miko's data and redraws the hearts and labels from it.
				selectChara.data = mikoInfo;
				UpdateControl ();
			}
		}

		public void OnPressPresent ()
		{
			if (presentButtonFilter.activeSelf) {
				descPopup.Show (null);
			} else {
				presentPopup.Show (OnPresentCallback);
			}
		}

		private void OnOpenPresentDetail ()
		{
			MonoSingleton<SoundManager>.instance.StopVoice ();
			descPopup.Hide ();
			detailPopup.Show (null);
		}

		public void OnPresentCallback (object obj)
		{
			DranonexPresentData presentData = obj as DranonexPresentData;
			// Rebuilds the panel only when the present count changed. For example, present_num 3
			// with 1 present returned calls the inherited Show again.
			if (presentData != null && dranonexData.present_num != presentData.presents.Count) {
				Show (null, onOpen);
			}
		}

		public void OnPressRanking ()
		{
			SetFavorite ();
		}

		private void OnTapZoom (bool zoom)
		{
			selectChara.zoom = zoom;
		}

		private void OnTapSelect (SelectBtn.STATUS status)
		{
			// A SELECTED status does nothing, DISABLED shows the unlock conditions, and SELECTABLE
			// sends the change request.
			switch (status) {
			case SelectBtn.STATUS.DISABLED:
				conditionPopup.Show (selectChara.data);
				break;
			case SelectBtn.STATUS.SELECTABLE:
				ChangeNavi ();
				break;
			}
		}

		public void OnTapProfile ()
		{
			selectChara.PlayProfileAction ();
			profilePopup.Show (selectChara.data, OnCloseProfile);
		}

		/// <summary>
		/// Stops the profile voice or action started in OnTapProfile when the profile popup hides.
		/// </summary>
		private void OnCloseProfile ()
		{
			selectChara.StopAction ();
		}

		public void OnStartPopupAnimation ()
		{
		}

		public void OnPressReturn ()
		{
			SceneManager instance = MonoSingleton<SceneManager>.instance;
			instance.ChangeScene (SceneId.MyPage, null);
		}

		public void OnTapListButton ()
		{
			MonoSingleton<SoundManager>.instance.StopVoice ();
			selectPopup.Show (null);
		}

		private void OnChangeSelect (MikoInfo data)
		{
			// Choosing the miko already shown only closes the list, with no reload.
			if (data.mid == selectChara.data.mid) {
				selectPopup.OnPressClose ();
			} else {
				MonoSingleton<SoundManager>.instance.StopVoice ();
				// Unloading must come before the request, because OnReceiveProtocol overwrites
				// dranonexData.
				UnloadNaviAsset ();
				// OnLoadAsset runs this after the new data loads and sets up the new character.
				onComplete = OnCompleteReload;
				ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService ();
				defaultService.url = "dranonex/";
				defaultService.onRecieveResponse += OnReceiveProtocol;
				defaultService.request.param.Add ("mid", data.mid);
				defaultService.isLoading = false;
				ProtocolManager.Request (defaultService);
				SceneManager instance = MonoSingleton<SceneManager>.instance;
				instance.ShowLoading (true, Loading.TYPE.CONNECT, 0f);
			}
		}

		private void OnCompleteReload ()
		{
			// Cleared first so that later loads, such as a rebuild after receiving presents, do
			// not repeat the switch.
			onComplete = null;
			SetCharacter ();
			selectPopup.OnPressClose ();
		}
	}
}
