using System.Collections.Generic;
using UnityEngine;

/// <summary>The scene manager's loading view (Loading), shown over the scenes while something loads.</summary>
public partial class SceneManager
{
	[SerializeField] private Loading loading;

	partial void InitLoadingView()
	{
		if (loading != null) loading.Hide();
	}

	partial void ShowLoadingView(bool isTrans, Loading.TYPE type, float time)
	{
		if (loading != null) loading.Show(isTrans, type, time);
	}

	partial void HideLoadingView(float time, bool isClose)
	{
		if (loading == null) return;
		if (isClose) loading.HideMessage();
		loading.Hide(time);
	}

	/// <summary>Shows the loading view playing the Spine animations in order (the last one loops), with its sound.</summary>
	public void ShowSpineLoading(SpineUtility.SpineAsset asset, List<string> anims, AudioClip sound)
	{
		if (loading != null) loading.SetSpine(asset, anims);
		ShowLoading(false, Loading.TYPE.SPINE, 0f);
		if (sound != null) MonoSingleton<SoundManager>.instance.PlaySE(sound);
	}

	public void HideSpineLoading()
	{
		HideLoading();
	}
}
