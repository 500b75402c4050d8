/*
 * IVideoClient queries capture capabilities, state and availability through ResponseStatus
 * callbacks, shows the capture overlay, and registers an overlay-state listener; unregistering
 * takes no argument.
 */
using System;

namespace GooglePlayGames.BasicApi.Video
{
	public interface CaptureOverlayStateListener
	{
		void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState);
	}

	public interface IVideoClient
	{
		void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback);

		void ShowCaptureOverlay();

		void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback);

		void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);

		/// <summary>
		/// The only query here that returns directly instead of through a callback.
		/// </summary>
		bool IsCaptureSupported();

		void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener);

		void UnregisterCaptureOverlayStateChangedListener();
	}
}
