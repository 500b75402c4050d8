/*
 * Requests the Dranonex ranking, then shows the top-ranked character's navi animation, names and
 * rates in rows, and a fan of tinted bars. IsReady sends the request and holds the panel back.
 * OnReceiveProtocol parses the response and queues the first character's navi asset on the loader.
 * OnLoadAsset hides the loading screen and calls OnShowReady, which leads to OnActive building the
 * Spine character, the labels and the bars. OnStartPopupAnimation and OnPressReturn handle the
 * pop-up motion and the return button.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonex
{

	public class DranonexFavorite : DranonexPanel
	{
		/// <summary>
		/// Angle range, in degrees about Z, over which OnActive fans out the bars in items.
		/// </summary>
		static float bar_start = -140f;
		static float bar_end = 20f;

		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private SpineUtility naviChara;

		[SerializeField]
		private List<UISprite> items = new List<UISprite>();

		[SerializeField]
		private List<CharaInfo> charaInfo = new List<CharaInfo>();

		private DranonexRankingData dranonexData;

		[System.Serializable]
		class CharaInfo
		{
			public CharacterIconBase icon;
			public UILabel name;
			public UILabel rate;
		}

		/// <summary>
		/// Returns false so DranonexPanel.Show does not open the panel yet; OnShowReady runs later
		/// from OnLoadAsset, once the response and assets are in.
		/// </summary>
		public override bool IsReady()
		{
			ProtocolService.DefaultService service = new ProtocolService.DefaultService();
			service.url = "dranonex/ranking/";
			service.onRecieveResponse += OnReceiveProtocol;
			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);

			return false;
		}

		public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
		{
			dranonexData = new DranonexRankingData(service.responseObject.param);
			// The loader is cleared before queueing so assets from an earlier open are not queued
			// again. Only the first entry's navi character is queued, and Load still runs when the
			// list is empty.
			loader.Clear();
			if (dranonexData.miko_list.Count > 0)
			{
				loader.Add("quest/navi/navi_char_" + dranonexData.miko_list[0].mid.ToString());
			}
			loader.Load(true);
		}

		public void OnLoadAsset()
		{
			MonoSingleton<SceneManager>.instance.HideLoading();

			OnShowReady();
		}

		public override void OnActive()
		{
			if (dranonexData.miko_list.Count > 0)
			{
				// The path must match the one queued in OnReceiveProtocol, because Create is given
				// the same loader.
				naviChara.Create(new SpineUtility.SpineAssetDirect("quest/navi/navi_char_" + dranonexData.miko_list[0].mid.ToString(), "motion"), loader);
				if (naviChara.isValid)
				{
					naviChara.SetAnimation("001", true);
				}
			}
			else
			{
				// With no ranking entries the character is marked invalid, which also makes
				// OnStartPopupAnimation skip it.
				naviChara.isValid = false;
			}

			// Only as many rows as there are entries are filled. Rows past the end of miko_list
			// are blanked, and entries beyond charaInfo.Count are not shown.
			for (int i = 0; i < charaInfo.Count; ++i)
			{
				if (i < dranonexData.miko_list.Count)
				{
					charaInfo[i].name.text = dranonexData.miko_list[i].name;
					charaInfo[i].rate.text = string.Format("{0}%", dranonexData.miko_list[i].rate);
				}
				else
				{
					charaInfo[i].name.text = string.Empty;
					charaInfo[i].rate.text = string.Empty;
				}
			}

			float interval = bar_end - bar_start;
			for (int i = 0, size = items.Count; i < size; ++i)
			{
				// Item i gets bar_start + (i+1)*interval/size, so the last bar lands on bar_end;
				// with 4 items and an interval of 160 the angles are -100, -60, -20 and 20.
				items[i].transform.localRotation = Quaternion.Euler(0, 0, bar_start + (i + 1) * interval / size);
				// Each channel is drawn from 0.5–1.0, so every bar gets a new light tint each time
				// the panel is activated.
				items[i].color = new Color(Random.Range(0.5f, 1.0f), Random.Range(0.5f, 1.0f), Random.Range(0.5f, 1.0f));
			}
		}

		public void OnStartPopupAnimation()
		{
			if (naviChara.isValid)
			{
				// Plays the pop-up motion once and queues the looping "001" motion after it with
				// zero delay.
				naviChara.SetAnimation("PopUp", false);
				naviChara.AddAnimation("001", true, 0);
			}
		}

		public void OnPressReturn()
		{
			SetTop();
		}
	}
}
