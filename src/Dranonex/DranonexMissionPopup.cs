/*
 * Shows one mission of a character as a heart gauge with a title, hint and progress. When the
 * mission's get_flg is set, it asks the server to grant the reward, loads the bonus assets and
 * hands over to the bonus popup; otherwise it appears at once. The chosen MissionInfo and the
 * character's release_flg are changed in place, and closing passes the character to Close.
 */
using ProtocolService;
using UnityEngine;

namespace Dranonex
{

	public class DranonexMissionPopup : DranonexPopup
	{
		[SerializeField]
		private AssetBundleLoader loader;
		[SerializeField]
		private UISprite heartSprite;
		[SerializeField]
		private UILabel progressLabel;
		[SerializeField]
		private UILabel titleLabel;
		[SerializeField]
		private UILabel hintLabel;
		[SerializeField]
		private UISprite maxSprite;
		[SerializeField]
		private DranonexBonusPopup bonusPopup;

		private Callback callback;
		private MikoInfo mikoInfo;
		private BonusData.Loaders loaders;
		private DranonexMissionData data;

		/// <summary>
		/// Marked obsolete as an error, so any call fails to compile; callers must pass the
		/// character and the mission number.
		/// </summary>
		[System.Obsolete("cannot use this function.", true)]
		public override void Show(Callback callback)
		{
		}

		public virtual void Show(MikoInfo miko, int no, Callback callback)
		{
			this.callback = callback;
			this.mikoInfo = miko;
			this.loaders = new BonusData.Loaders(loader);

			MissionInfo info = null;

			// Picks the first mission whose no matches. If none does, the callback gets null and
			// nothing is shown.
			foreach (MissionInfo current in miko.mission_list)
			{
				if (current.no == no)
				{
					info = current;
					break;
				}
			}

			if (info == null)
			{
				if (callback != null)
				{
					callback(null);
				}
				return;
			}

			heartSprite.fillAmount = Mathf.Clamp01(info.rate / 100.0f);
			// Same rule as DranonexHeart: the max sprite shows only for a full gauge on a mission
			// with enable_max.
			maxSprite.gameObject.SetActive(info.enable_max && heartSprite.fillAmount >= 1);

			// The title is the mission type name followed by the localized SK_DRANONEX text.
			titleLabel.text = info.typeName + Localization.Get("SK_DRANONEX");
			hintLabel.text = info.condition;
			progressLabel.text = info.progress;
			onClose = callback;

			if (info.get_flg != 0)
			{
				info.get_flg = 0;	//通信に失敗した場合、CHEERゲージ表示を直せない為

				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.url = "dranonex/mission/get/";
				service.onRecieveResponse += OnReceiveProtocol;
				service.request.param.Add("mid", miko.mid.ToString());
				service.request.param.Add("no", info.no.ToString());
				service.isLoading = false;
				ProtocolManager.Request(service);

				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
			}
			else
			{
				// 獲得済みの時は即表示
				gameObject.SetActive(true);
			}
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			data = new DranonexMissionData(loaders, service.responseObject.param);

			// CHEERゲージの表示確認の為
			mikoInfo.release_flg = data.release_flg;

			bonusPopup.Setup(loader, data);

			// Set replaces any delegates already on loader.onLoad, so only OnLoadAsset runs when
			// this load ends.
			EventDelegate.Set(loader.onLoad, OnLoadAsset);
			loader.Load(true);
		}

		private void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			// In the reward path this popup itself is never shown; it stays inactive and the bonus
			// popup opens in its place.
			gameObject.SetActive(false);
			bonusPopup.Show(loader, data);
			data = null;
		}

		public void OnPressClose()
		{
			Close(mikoInfo);
		}
	}
}
