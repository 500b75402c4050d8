using UnityEngine;

/// <summary>
/// One character standing on My Page: shows the party character's illustration and, when tapped,
/// asks My Page to select it (which opens its info panel).
/// </summary>
public class MypageCharacter : MonoBehaviour
{
	[SerializeField]
	public UITexture widget;

	[SerializeField]
	public BoxCollider collider;

	[SerializeField]
	private MyPage parent;

	public MypageData.Char data;

	public int index;

	public bool flip;

	public void Init(AssetBundleLoader loader, int index, bool flip)
	{
		this.index = index;
		this.flip = flip;
		widget.mainTexture = data.LoadIllustTexture(loader);
		var scale = widget.transform.localScale;
		scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		widget.transform.localScale = scale;
	}

	private void OnClick()
	{
		var page = parent != null ? parent : GetComponentInParent<MyPage>();
		if (page != null && data != null)
		{
			page.SelectCharacter(this);
		}
	}
}
