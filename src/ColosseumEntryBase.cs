/*
 * Base Unity component for a colosseum entry: Activate records the owning ColosseumEntry and shows
 * the object, Deactivate hides it, and every other virtual member returns an empty default (null,
 * false or 0) or does nothing unless a subclass overrides it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ColosseumEntryBase : MonoBehaviour {
	protected ColosseumEntry parent;
	[HideInInspector] public ColosseumData.EntryBootParam entryParam = null;
	public ColosseumEntryBase() {
	}

	/// <summary>
	/// parent is only assigned here, so call Activate before anything reads it.
	/// </summary>
	public virtual void Activate(ColosseumEntry parent) {
		this.parent = parent;
		this.gameObject.SetActive(true);
	}
	public virtual void Deactivate() {
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returning null means this base entry builds no request.
	/// </summary>
	public virtual ProtocolService.DefaultService CreateRequest() {
		return null;
	}
	public virtual void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data) {
	}
	public virtual void LoadAssets(AssetBundleLoader loader) {
	}
	public virtual void ShowSpine(AssetBundleLoader loader) {
	}
	public virtual ColosseumData.Party GetPartyData() {
		return null;
	}
	public virtual bool IsUseEnergy() {
		return false;
	}
	public virtual int GetPid() {
		return 0;
	}

	public virtual string GetTicketMessage() {
		return null;
	}
}
