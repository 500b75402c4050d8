/*
 * Shows a full-size illustration with a flash: Show acts only when the texture is set, hides
 * illust, sizes the texture and plays the flash forward; OnClick hides both.
 */
using UnityEngine;

public class CharacterDetailFullIllust : MonoBehaviour {

	/// <summary>
	/// CharacterDetailIllust.prefab側で設定
	/// </summary>
	public GameObject illust;
	
	/// <summary>
	/// CharacterDetailIllust.prefab側で設定
	/// </summary>
	public TweenAlpha flash;
	
	/// <summary>
	/// CharacterDetailIllust.prefab側で設定
	/// </summary>
	public UITexture texture;
	
	/// <summary>
	/// Set by Show and cleared by OnFinishedFlash, so only the first call after Show reveals illust
	/// and reverses the flash, and later calls do nothing.
	/// </summary>
	private bool isflash;
	
	public void Show () {
		if(this.texture.mainTexture != null) {
			this.gameObject.SetActive(true);
			this.illust.SetActive(false);
			this.texture.MakePixelPerfect();
			
			this.flash.PlayForward();
			this.isflash = true;
		}
	}
	
	public void OnFinishedFlash() {
		if(this.isflash) {
			this.isflash = false;
			this.illust.SetActive(true);
			this.flash.PlayReverse();
		}
	}
	
	private void OnClick() {
		this.illust.SetActive(false);
		this.gameObject.SetActive(false);
	}
}
