/*
 * Fills the profile labels from the character master record. The voice button and the voice mark
 * are shown only for an owned character whose matching voice flag is set. If no record is found,
 * all labels are cleared and both controls are hidden.
 */
using UnityEngine;

public class CharacterDetailViewProf : MonoBehaviour
{
	public UILabel voiceActor;

	public UILabel illustrator;

	public UILabel comment;

	public UILabel profile;

	public GameObject voiceBtn;

	public GameObject voiceMark;

	public void Init(AssetBundleLoader loader, CharacterDetailData.Detail data)
	{
		MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(data.mid);
		if (character != null)
		{
			voiceActor.text = character.vact;
			illustrator.text = character.iltr;
			comment.text = character.words;
			profile.text = character.info;
			// Both conditions must hold; for example, an unowned character with enableVoice set
			// shows no button.
			voiceBtn.SetActive(data.enableVoice && data.isOwned);
			voiceMark.SetActive(data.enableRandomVoice && data.isOwned);
		}
		else
		{
			voiceActor.text = string.Empty;
			illustrator.text = string.Empty;
			comment.text = string.Empty;
			profile.text = string.Empty;
			voiceBtn.SetActive(false);
			voiceMark.SetActive(false);
		}
	}
}
