using UnityEngine;

/// <summary>The scene manager's footer (the main menu bar): shown or hidden as each scene asks (SceneRoot.footer).</summary>
public partial class SceneManager
{
	[SerializeField] private Footer footer;

	partial void InitFooter()
	{
		if (footer != null) footer.gameObject.SetActive(false);
	}

	partial void ApplySceneFooter(SceneRoot root)
	{
		if (root.footer == SceneOperation.Show) ShowFooter(true);
		else if (root.footer == SceneOperation.Hide) HideFooter(true);
	}

	public Footer GetFooter()
	{
		return footer;
	}

	public void ShowFooter(bool sw = true)
	{
		if (footer != null) footer.Show(sw);
	}

	public void HideFooter(bool sw = true)
	{
		if (footer != null) footer.Hide(sw);
	}
}
