using UnityEngine;

/// <summary>
/// A skill book's icon in a list: its picture, the number chosen of it, and plus/minus buttons.
/// The icon's tap goes to onClickIconCallback; plus and minus go to onClickCallback with +1 or -1
/// (the owner changes the book's select and redraws); a long press to onClickLongCallback.
/// </summary>
public class CompositionBook : MonoBehaviour, IconInterface
{
	public delegate void OnClickIconCallback(CompositionBook book);
	public delegate void OnClickCallback(CompositionBook book, int num);

	[SerializeField] private CharacterIconBase icon;
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel numLabel;
	[SerializeField] private GameObject selectMark;

	public OnClickIconCallback onClickIconCallback;
	public OnClickCallback onClickCallback;
	public OnClickIconCallback onClickLongCallback;

	public CompositionData.SkillBook data;
	private CharacterIconAsset asset;

	public void Init(CompositionData.SkillBook data, CharacterIconAsset asset)
	{
		this.data = data;
		this.asset = asset;
		if (icon != null) icon.Init(data, asset);
		if (nameLabel != null) nameLabel.text = data != null && data.skill != null ? data.skill.name : string.Empty;
		Redraw();
	}

	/// <summary>Shows the chosen count and the mark; a disabled (locked) book shows greyed.</summary>
	public void Redraw()
	{
		int select = data != null ? data.select : 0;
		if (numLabel != null) numLabel.text = data != null ? select + "/" + data.num : string.Empty;
		if (selectMark != null) selectMark.SetActive(select > 0);
		if (icon != null) icon.SetDisable(IsDisable());
	}

	public void OnClickIcon()
	{
		if (onClickIconCallback != null) onClickIconCallback(this);
	}

	public void OnClickPlus()
	{
		if (onClickCallback != null) onClickCallback(this, 1);
		Redraw();
	}

	public void OnClickMinus()
	{
		if (data == null || data.select <= 0) return;
		if (onClickCallback != null) onClickCallback(this, -1);
		Redraw();
	}

	public void OnLongTap()
	{
		if (onClickLongCallback != null) onClickLongCallback(this);
	}

	public void SelectMark(int number, bool flash = false, float time = 1f)
	{
		if (data != null) data.select = number;
		Redraw();
	}

	public void DeselectMark()
	{
		if (data != null) data.select = 0;
		Redraw();
	}

	public bool IsSelected() { return data != null && data.select > 0; }
	public bool IsDisable() { return data == null || data.disable; }
}
