/*
 * Shows a confirmation panel for a guild chosen from a GuildIcon. Show requests the guild's
 * details from the server. OnReceiveGuild then either closes with "exit" when the response code is
 * non-zero or fills the panel from the icon and the response. Update refreshes the effect and
 * chain countdowns five times a second, hiding each section once its time runs out. OnPressButton
 * hides the panel and passes the pressed button's name to the callback.
 */
using System;
using UnityEngine;

namespace GuildBattle
{
	public class GuildBattleConfirm : MonoBehaviour
	{
		GuildBattleConfirm.Callback onClose = null;
		[SerializeField]
		public SpineUtility guildIcon;
		[SerializeField]
		public UILabel guildName;
		[SerializeField]
		public UISprite numberSprite;
		[SerializeField]
		public GameObject enablePanel;
		[SerializeField]
		public GameObject disablePanel;
		[SerializeField]
		public UILabel chainLabel;
		[SerializeField]
		public UILabel chRemainLabel;
		[SerializeField]
		public UILabel efnameLabel;
		[SerializeField]
		public UILabel efdescLabel;
		[SerializeField]
		public UILabel efRemainLabel;

		[HideInInspector]
		public long selectGid;

		GuildIcon icon;
		BattleGuild guildData;
		long lastUpdateReamin = 0;

		/// <summary>
		/// The panel is activated only in OnReceiveGuild after a successful response, so it stays
		/// hidden while the request is pending.
		/// </summary>
		public void Show(GuildBattleConfirm.Callback callback, GuildIcon icon)
		{
			this.onClose = callback;
			this.icon = icon;
			this.selectGid = icon.gid;
			{
				ProtocolService.DefaultService ps = new ProtocolService.DefaultService();
				ps.url = "guildbattle/guild/";
				ps.onRecieveResponse += this.OnReceiveGuild;
				ps.request.param.Add("gid", icon.gid.ToString());
				ps.isLoading = false;
				MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
				ProtocolManager.Request(ps);
			}
		}
		void OnReceiveGuild(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0);
			// 対象ギルドが存在しない
			guildData = new BattleGuild(service.responseObject.param);
			// A failed lookup never activates the panel, and the caller receives the string "exit"
			// instead of a button name.
			if(0 != guildData.rcode) {
				if (this.onClose != null) {
					this.onClose("exit");
                }
				return;
            }
			gameObject.SetActive(true);
			guildIcon.Create(icon.asset, string.Empty, null);
			guildIcon.sortingOrder = 1;
			guildIcon.SetAnimation(icon.animName);
			guildName.text = icon.name;
			numberSprite.spriteName = "guild_battle_flag" + icon.info.rank;
			if(guildData.efid != 0) {
				enablePanel.gameObject.SetActive(true);
				disablePanel.gameObject.SetActive(false);
				efnameLabel.text = guildData.efname;
				efdescLabel.text = guildData.efdesc;
			} else {
				enablePanel.gameObject.SetActive(false);
				disablePanel.gameObject.SetActive(true);
			}
			if(guildData.chain > 0) {
				chainLabel.gameObject.SetActive(true);
				chRemainLabel.gameObject.SetActive(true);
				chainLabel.text = guildData.chain.ToString() + "CHAIN!";
				// Left empty here; Update fills it with the chain countdown on its next refresh.
				chRemainLabel.text = string.Empty;
			} else {
				chainLabel.gameObject.SetActive(false);
				chRemainLabel.gameObject.SetActive(false);
			}
		}
		public void UpdateStatus(GuildInfo info)
		{
		}

		public void OnPressButton(GameObject go)
		{
			gameObject.SetActive(false);
			if (this.onClose != null) {
				this.onClose(go.name);
			}
		}

		void Update()
		{
			// Does nothing until a response has been parsed.
			if(this.guildData == null) return;
			// 1秒に5回だけ描画を更新する
			long time = (long)(Time.time * 5);
			// Time.time × 5 truncated changes every 0.2 s; for example, 3.47 s and 3.59 s both
			// give 17, so only the first of those frames redraws.
			if(this.lastUpdateReamin == time) return;
			this.lastUpdateReamin = time;
			if(this.guildData.efid != 0) {
				// 効果
				float rem = this.guildData.GetEffectRemain();
				if(rem > 0) {
					SetRemain(efRemainLabel, rem, Localization.Get("CMN_REMAIN2"));
				} else {
					// When the effect expires, the enable panel is swapped for the disable panel;
					// the activeSelf check stops the swap from repeating on every refresh.
					if(enablePanel.activeSelf) {
						enablePanel.gameObject.SetActive(false);
						disablePanel.gameObject.SetActive(true);
					}
				}
			}
			// When the chain timer runs out, the chain labels are hidden.
			if(this.guildData.chain != 0) {
				// チェイン
				float rem = this.guildData.GetChainRemain();
				if(rem > 0) {
					SetRemain(chRemainLabel, rem, Localization.Get("GLD_REMAIN_CHAIN"));
				} else {
					if(chainLabel.gameObject.activeSelf) {
						chainLabel.gameObject.SetActive(false);
						chRemainLabel.gameObject.SetActive(false);
					}
				}
			}
		}
		/// <summary>
		/// Shows the largest whole unit: 90000 s gives the days format with 1, 3725 s gives the
		/// hours format with 1, and 125 s gives the prefix followed by 02:05.
		/// </summary>
		void SetRemain(UILabel label, float remain, string prefix)
		{
			TimeSpan ts = TimeSpan.FromSeconds(remain);
			if (ts.Days > 0) {
				label.text = Localization.Format("CMN_PREFIX_DAYS_FORMAT", prefix, ts.Days);
			} else if (ts.Hours > 0) {
				label.text = Localization.Format("CMN_PREFIX_HOURS_FORMAT", prefix, ts.Hours);
			} else {
				label.text = string.Format("{0}{1:00}:{2:00}", prefix, ts.Minutes, ts.Seconds);
			}
		}

		public delegate void Callback(object param);
	}
}
