/*
 * Collects four policy filters and a guild code, posts them to guild/search/, and hands the
 * returned guild_list to popupSearchList. It passes its own GameObject as back, so closing the
 * list returns here. Awake fills each dropdown from the localized policy texts and selects the
 * first entry, and each Get...Value method turns the selection back into its index for the
 * request. A nonzero status with a gid above 0 means the player is already in a guild: a message
 * is shown, and reloadFlag makes its OK restart the parent scene.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Guild
{
	public class GuildPopupSearch : GuildPopup 
	{
		[SerializeField]
		private UIScrollablePopupList popupListPolicyParam;
		[SerializeField]
		private UIScrollablePopupList popupListPolicyBattle;
		[SerializeField]
		private UIScrollablePopupList popupListPolicyTens;
		[SerializeField]
		private UIScrollablePopupList popupListPolicyChat;
		[SerializeField]
		private UIInputEx searchId;
		[SerializeField]
		private GuildPopupSearchList popupSearchList;
		[SerializeField]
		private GuildMessageDialog msgDialog;

		private GuildEntry parent;
		private bool reloadFlag;

		public TweenPosition TweenPosition
		{
			get
			{
				return gameObject.GetComponent<TweenPosition>();
			}
		}


		/// <summary>
		/// param[0] and the other first-item reads throw if a policy text list is empty. The string
		/// list order defines the index the Get...Value methods send.
		/// </summary>
		void Awake()
		{
			reloadFlag = false;
			List<string> param = new List<string>();
			foreach (LocalizeText text in GuildData.GuildPolicyData.policyParamText) {
				param.Add(text.ToString());
			}

			popupListPolicyParam.items = param;
			popupListPolicyParam.value = param[0];

			List<string> battle = new List<string>();
			foreach (LocalizeText text in GuildData.GuildPolicyData.policyBattleText) {
				battle.Add(text.ToString());
			}

			popupListPolicyBattle.items = battle;
			popupListPolicyBattle.value = battle[0];

			List<string> tens = new List<string>();
			foreach (LocalizeText text in GuildData.GuildPolicyData.policyTensText) {
				tens.Add(text.ToString());
			}

			popupListPolicyTens.items = tens;
			popupListPolicyTens.value = tens[0];

			List<string> chat = new List<string>();
			foreach (LocalizeText text in GuildData.GuildPolicyData.policyChatText) {
				chat.Add(text.ToString());
			}

			popupListPolicyChat.items = chat;
			popupListPolicyChat.value = chat[0];
		}

		public void Show(GuildEntry parent)
		{
			this.parent = parent;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Hides itself before sending; the response shows the result list, a joined message, or
		/// nothing.
		/// </summary>
		public void OnClickPopupSearchList()
		{
			gameObject.SetActive(false);
			var service = new ProtocolService.DefaultService();
			service.url = "guild/search/";
			service.request.param.Add("policyparam", GetPolicyParamValue());
			service.request.param.Add("policybtl", GetPolicyBattleValue());
			service.request.param.Add("policytens", GetPolicyTensionValue());
			service.request.param.Add("policychat", GetPolicyChatValue());
			service.request.param.Add("gcode", searchId.value);
			service.onRecieveResponse += OnReceivePopupSearchList;
			service.isLoading = false;
			ProtocolManager.Request(service);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}

		public void OnReceivePopupSearchList(ProtocolService.ProtocolServiceBase service)
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0, false);

			var response = service.responseObject.param;
			int status = 0;
			object output;
			if(response.TryGetValue("status", out output))
			{
				status = int.Parse(output.ToString());
			}
			// When status is nonzero but gid is missing or not above 0, no dialog or popup is
			// shown.
			if(status != 0)
			{
				long gid = 0;
				string gname = string.Empty;
				if (response.TryGetValue("gid", out output))
				{
					gid = long.Parse(output.ToString());
				}
				if (response.TryGetValue("gname", out output))
				{
					gname = output.ToString();
				}
				if (gid > 0) {
					reloadFlag = true;

					EventDelegate onOk = new EventDelegate(this, "OnClickDialogOk");
					msgDialog.onOkBtn.Clear();
					msgDialog.onOkBtn.Add(onOk);
					msgDialog.Init ( Localization.Get("GLD_FIND_GUILD") , Localization.Get("CMN_GUILD_S") + gname + Localization.Get("GLD_JOINED"));
					msgDialog.gameObject.SetActive(true);
				}
			} else if(response.TryGetValue("guild_list", out output))
			{
				popupSearchList.gameObject.SetActive(true);
				popupSearchList.Show(output, parent , gameObject);
			}
		}

		/// <summary>
		/// Returns the selected item's position by text match: items A, B, C with B selected give
		/// 1. A null or empty value gives 0, and a value not in the list gives the item count. The
		/// other three getters work the same way.
		/// </summary>
		public int GetPolicyParamValue()
		{
			int result = 0;
			string selectText = popupListPolicyParam.value;
			if (!string.IsNullOrEmpty(selectText)) {
				foreach(string popupItem in popupListPolicyParam.items) {
					if(selectText == popupItem){
						break;
					}
					result++;
				}
			}
			return result;
		}

		public int GetPolicyBattleValue()
		{
			int result = 0;
			string selectText = popupListPolicyBattle.value;
			if (!string.IsNullOrEmpty(selectText)) {
				foreach(string popupItem in popupListPolicyBattle.items) {
					if(selectText == popupItem){
						break;
					}
					result++;
				}
			}
			return result;
		}

		public int GetPolicyTensionValue()
		{
			int result = 0;
			string selectText = popupListPolicyTens.value;
			if (!string.IsNullOrEmpty(selectText)) {
				foreach(string popupItem in popupListPolicyTens.items) {
					if(selectText == popupItem){
						break;
					}
					result++;
				}
			}
			return result;
		}

		public int GetPolicyChatValue()
		{
			int result = 0;
			string selectText = popupListPolicyChat.value;
			if (!string.IsNullOrEmpty(selectText)) {
				foreach(string popupItem in popupListPolicyChat.items) {
					if(selectText == popupItem){
						break;
					}
					result++;
				}
			}
			return result;
		}

		public void OnClickCancel()
		{
			gameObject.SetActive(false);
			parent.ClosePopup();
		}

		/// <summary>
		/// Closes the message, and restarts the parent scene only after the already-joined case set
		/// reloadFlag.
		/// </summary>
		public void OnClickDialogOk()
		{
			msgDialog.gameObject.SetActive(false);
			if (reloadFlag) {
				parent.OnStartScene(null);
			}
		}
	}
}
