/*
 * Shows a popup where one ability of a character detail is picked from a fixed list of item views,
 * then sends that pick to the server. Show fills each item from the detail by index, remembers the
 * ability already marked selected, and previews it. Taps on items move the single selection mark
 * and refresh the preview. OnTapDone compares the marked ability's slot with the one remembered at
 * Show, and only when they differ posts the cid and new slot. The response is parsed into skills,
 * handed to onUpdate, and the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDetailAbilitySelect : MonoBehaviour
{
	/// <summary>
	/// Receives the full skill list parsed from the server response after a change of ability.
	/// </summary>
	public delegate void OnUpdateCallback (List<CharacterDetailData.Skill> abilities);
	public OnUpdateCallback onUpdate = null;

	[SerializeField] private GameObject selectedView = null;
	[SerializeField] private CharacterDetailAbilitySelectItem selectedItem = null;
	[SerializeField] private UISprite selectedAttr = null;
	[SerializeField] private UILabel selectedDesc = null;
	[SerializeField] private List<CharacterDetailAbilitySelectItem> abilis = new List<CharacterDetailAbilitySelectItem>();

	private CharacterDetailData.Detail data;
	/// <summary>
	/// Last ability found marked selected during Show; tapping items does not change it, so
	/// OnTapDone uses it as the value to compare against.
	/// </summary>
	private CharacterDetailData.Skill selected = null;

	public void Show(CharacterDetailData.Detail data)
	{
		this.data = data;

		// 各アビリティ
		for (int i = 0; i < this.abilis.Count; ++i)
		{
			CharacterDetailAbilitySelectItem obj = this.abilis[i];
			obj.onTap = this.OnTapAbility;
			// Item i receives the detail's ability at index i, so the order of the serialized list
			// sets which ability each view shows.
			obj.Init(data.GetAbility(i));
			if (obj.Selected == true)
			{
				this.selected = obj.Data;
			}
		}

		this.SetSelected(this.selected);
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void OnTapDone()
	{
		if (this.selected == null)
		{
			this.Hide();
			return;
		}

		CharacterDetailData.Skill chosed = null;
		foreach (CharacterDetailAbilitySelectItem obj in this.abilis)
		{
			if (obj.Selected == true)
			{
				chosed = obj.Data;
				break;
			}
		}
		// Picking the same slot as before, or none at all, closes without a request.
		if (chosed == null || chosed.slot == this.selected.slot)
		{
			this.Hide();
			return;
		}

		ProtocolService.DefaultService serv = new ProtocolService.DefaultService();
		serv.url = "card/pskillset/";
		serv.onRecieveResponse += this.OnReceiveResponse;
		List<int> slot_list = new List<int>() { chosed.slot, };
		serv.request.param.Add("cid", this.data.cid);
		serv.request.param.Add("slot_list", slot_list);
		serv.isLoading = false;
		ProtocolManager.Request(serv);
		// The connect overlay stays up until OnReceiveResponse hides it.
		SceneManager.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	private void OnReceiveResponse(ProtocolService.ProtocolServiceBase service)
	{
		var root = service.responseObject.param;
		var skills = new List<CharacterDetailData.Skill>();
		{
			object value = null;
			// A response without pskills still calls onUpdate, with an empty list.
			if (root.TryGetValue("pskills", out value) == true)
			{
				foreach (object obj in (value as object[]))
				{
					skills.Add(new CharacterDetailData.Skill(obj as IDictionary<string, object>));
				}
			}
		}

		if (this.onUpdate != null)
		{
			this.onUpdate(skills);
		}

		SceneManager.instance.HideLoading();
		this.Hide();
	}

	public void OnTapCancel()
	{
		this.Hide();
	}

	private void OnTapAbility(CharacterDetailAbilitySelectItem target)
	{
		if (target == null) { return; }

		// Clearing every item first leaves only the tapped one marked.
		foreach (CharacterDetailAbilitySelectItem obj in this.abilis)
		{
			obj.Selected = false;
		}
		target.Selected = true;
		this.SetSelected(target.Data);
	}

	private void SetSelected(CharacterDetailData.Skill data)
	{
		if (data == null)
		{
			this.selectedView.SetActive(false);
			return;
		}

		this.selectedView.SetActive(true);
		this.selectedItem.Init(data);
		this.selectedAttr.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.master.attr);
		this.selectedDesc.text = data.master.GetInfoStringForDetail();
	}
}
