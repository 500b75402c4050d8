/*
 * Shows the link field status line on the my page from a server dictionary. It picks a localized
 * text from whether the player has a guild, the event status code and whether the guild has
 * entered, and inited turns true only after Init finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyPageLinkField : MonoBehaviour
{
	[SerializeField]
	private UILabel statusLabel;

	private LinkField.TopData topData;

	private bool _inited;

	public bool inited
	{
		get
		{
			return this._inited;
		}
	}

	internal void Init(IDictionary<string, object> data)
	{
		this.topData = new LinkField.TopData(data);
		// A guild id of 0 means no guild, so the status code is not consulted.
		if (this.topData.guildId == 0L)
		{
			this.statusLabel.text = Localization.Get("MYPG_LF_NO_GUILD");
		}
		else
		{
			switch (this.topData.statusCode)
			{
			case LinkField.TopData.STATUS_CODE.ENTRY_ONLY:
				this.statusLabel.text = Localization.Format("MYPG_LF_ENTRY_FORMAT", new object[]
				{
					(!this.topData.isEntried) ? string.Empty : Localization.Get("ESHARE_GUILD_SHARE_FINISH")
				});
				break;
			case LinkField.TopData.STATUS_CODE.BREAK_TIME:
				this.statusLabel.text = ((!this.topData.isEntried) ? Localization.Get("MYPG_SHINOU_ENTRY") : Localization.Format("MYPG_LF_NEXT_OPEN_FORMAT", this.topData.absoluteNextBattleTime));
				break;
			case LinkField.TopData.STATUS_CODE.IN_SESSION:
				this.statusLabel.text = Localization.Get((!this.topData.isEntried) ? "MYPG_SHINOU_ENTRY" : "MYPG_LF_BATTLE");
				break;
			// Unknown status codes fall through to the same finished text.
			case LinkField.TopData.STATUS_CODE.FINISHED:
			default:
				this.statusLabel.text = Localization.Get("MYPG_LF_BATTLE_END");
				break;
			}
		}
		this._inited = true;
	}

	public void OnClickEntryButton()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildLinkField, false);
	}
}
