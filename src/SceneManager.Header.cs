using UnityEngine;

/// <summary>The scene manager's header view (Header): the player's data, shown or hidden as scenes ask.</summary>
public partial class SceneManager
{
	[SerializeField] private Header header;

	partial void InitHeader()
	{
		if (header != null) header.gameObject.SetActive(false);
	}

	public Header GetHeader()
	{
		return header;
	}

	partial void ShowHeaderView(bool sw)
	{
		if (header == null) return;
		var player = MonoSingleton<DataManager>.instance.playerData;
		if (player != null) header.player = player;
		header.Show(sw);
	}

	partial void HideHeaderView(bool sw)
	{
		if (header != null) header.Hide(sw);
	}

	partial void SetMultiAlertView(bool on)
	{
		if (header != null) header.multiAlert = on;
	}
}
