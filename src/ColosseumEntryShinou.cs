/*
 * Runs the entry screen for a random-opponent colosseum mode. AddAssets reads the ticket count,
 * last used group and message from the server reply, builds battalion party data and queues
 * accessory plates, and LoadAssets then fills the battalion selector and ticket label. Starting
 * goes to the parent either directly or after a confirm popup. GetPartyData converts the first
 * party with a character in the selected battalion into ColosseumData form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ColosseumEntryShinou : ColosseumEntryBase
{
	[SerializeField]
	private PartyBnSelector selector;
	[SerializeField] private UILabel ticketNum;
	[SerializeField]
	private ColosseumBattleConfirm confirmPopup;

	private PartyBnData partyData;
	private CharacterIconAsset iconAsset;
	private string message;
	private int ticketCount = 10;
	private int lastusepID = 1;

	public override ProtocolService.DefaultService CreateRequest()
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "colosseum/entry/random/";
		request.request.param.Add("evid", Colosseum.bootParam.eventID);
		return request;
	}

	public override void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data)
	{
		if (iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}

		// Defaults apply when keys are missing: 0 tickets, group 1 and a null message. Values are
		// parsed from their text, so non-numeric text throws.
		ticketCount = 0;
		object rw;
		if (data.TryGetValue("ticket_num", out rw))
		{
			ticketCount = int.Parse(rw.ToString());
		}

		this.lastusepID = 1;
		if (data.TryGetValue("lastusepgid", out rw))
		{
			this.lastusepID = int.Parse(rw.ToString());
		}

		if (data.TryGetValue("message", out rw))
		{
			this.message = rw.ToString();
		}
		else
		{
			this.message = null;
		}

		partyData = new PartyBnData(loader, data, iconAsset);
		// Registers each equipped accessory's master id with the loader so its plate loads with
		// the other assets; an acce of 0 is skipped.
		foreach (PartyBnData.PartyBattalion bnParty in partyData.bnParties)
		{
			foreach (PartyData.Party party in bnParty.party.parties)
			{
				foreach (PartyData.Char ch in party.chars)
				{
					if (ch.acce != 0)
					{
						AccessaryPlateAsset.AddLoadMasterId(loader, ch.acce);
					}
				}
			}
		}
	}

	public override void LoadAssets(AssetBundleLoader loader)
	{
		selector.Init(iconAsset, partyData.bnParties, lastusepID);
		ticketNum.text = ticketCount.ToString();
		// Gradient styling marks ticket counts of 100 or more.
		ticketNum.applyGradient = (ticketCount >= 100);
	}

	public void OnClickStart()
	{
		// SELECT entries start immediately; any other type asks for confirmation first.
		if (entryParam.type == ColosseumData.ENTRYTYPE.SELECT)
		{
			parent.OnClickStartShinou(int.Parse(selector.GetSelected().pgid));
		}
		else
		{
			this.confirmPopup.Show(false, 1, this.ticketCount, this.message, OnCloseConfirm);
		}
	}

	private void OnCloseConfirm(System.Object obj)
	{
		if (obj.ToString() == "yes")
		{
			parent.OnClickStartShinou(int.Parse(selector.GetSelected().pgid));
		}
	}

	public override string GetTicketMessage()
	{
		return this.message;
	}

	public override ColosseumData.Party GetPartyData()
	{
		PartyBnData.PartyBattalion bnParty = this.selector.GetSelected();

		// キャラIDが設定されているパーティを検索
		PartyData.Party foundParty = null;
		// Takes the first party with a non-empty cid other than "0"; the inner break ends the
		// character scan and the outer one ends the party scan.
		foreach (PartyData.Party party in bnParty.party.parties)
		{
			foreach (PartyData.Char ch in party.chars)
			{
				if (!string.IsNullOrEmpty(ch.cid) && ch.cid != "0")
				{
					foundParty = party;
					break;
				}
			}
			if (foundParty != null)
			{
				break;
			}
		}
		if (foundParty != null)
		{
			ColosseumData.Party party = new ColosseumData.Party();
			party.pid = foundParty.pid;
			party.name = foundParty.name;
			party.bpt = foundParty.bpt;
			foreach (PartyData.Char ch in foundParty.chars)
			{
				ColosseumData.Char data = new ColosseumData.Char();
				data.mid = ch.mid;
				data.cid = ch.cid;
				data.attr = ch.attr;
				data.rare = ch.rare;
				data.awake = ch.cawake;
				party.chars.Add(data);
			}

			return party;
		}

		// When no party qualifies, an empty party object is returned instead of null.
		return new ColosseumData.Party();
	}

	public override int GetPid()
	{
		// pgid is parsed on each call, so it must be numeric.
		return int.Parse(selector.GetSelected().pgid);
	}
}
