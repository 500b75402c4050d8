/*
 * Shows the character currently chosen for a select gacha, or a caution label when none is set.
 * Show resolves the chosen mid to master data and registers it for loading. OnLoadAsset then draws
 * the icon once the loader has finished.
 */
using UnityEngine;

public class GachaSelectBoard : MonoBehaviour
{
	[SerializeField]
	private CharacterIconBase charIcon;

	[SerializeField]
	private UILabel cautionLabel;

	private CharacterIconAsset iconAsset;

	public void Show(AssetBundleLoader loader, GachaData.SelectGacha data)
	{
		// The icon asset, and with it the loader, is created on the first Show only. Later calls
		// reuse it even if given another loader, and GetLoader returns null until then.
		if(this.iconAsset == null) {
			this.iconAsset = new CharacterIconAsset(loader);
		}

		// A mid of 0 means no selection; any iconData already on data is then kept. A nonzero mid
		// missing from master data throws.
		if(data.mid != 0) {
			MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
			if(character == null) {
				throw new System.Exception("マスターに存在しない");
			}
			data.iconData = new CharacterIconBase.Data();
			data.iconData.mid = data.mid;
			data.iconData.attr = character.attr;
			data.iconData.rare = character.rare;

			this.iconAsset.AddLoadMasterId(data.mid);
		}

		if(data.iconData == null) {
			this.cautionLabel.gameObject.SetActive(true);
			this.charIcon.gameObject.SetActive(false);
		} else {
			this.cautionLabel.gameObject.SetActive(false);
			this.charIcon.gameObject.SetActive(true);
		}

		this.charIcon.onClickCallback = this.OnTapCharaIcon;
		this.charIcon.DisableLongTap(true);

		this.gameObject.SetActive(true);
	}

	public void OnLoadAsset(GachaData.SelectGacha data)
	{
		if(data.iconData != null) {
			charIcon.Init(data.iconData, this.iconAsset);
		}
	}

	public AssetBundleLoader GetLoader()
	{
		if(this.iconAsset != null) {
			return this.iconAsset.loader;
		}
		return null;
	}

	public void OnTapCharaIcon(CharacterIconBase icon)
	{
		CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
		param.mid = icon.data.mid;
		param.isMaster = true;
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
	}
}
