/*
 * Toggles the chapter detail panel. Each accepted click flips the open state, swaps the sprites,
 * hides or shows the footer and fires onChange, then locks the switch until Unlock is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestAreaDetailSwitch : MonoBehaviour {

	public GameObject showDetailSprite;
	public UILabel showDetailLabel;
	public GameObject hideDetailSprite;
	public UILabel hideDetailLabel;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	
	private string closedText;
	private string openedText;
	private bool _isopen = false;

	private bool switchLock = false;

	void Awake(){
		showDetailLabel.text = Localization.Get("QST_DETAIL_OPEN");
		hideDetailLabel.text = Localization.Get("QST_DETAIL_CLOSE");
	}

	public bool isOpen { get { return _isopen; } }
	
	public void OnClick() {
		// Clicks while locked are ignored. QuestArea.OnFinishDetailAnimation calls Unlock once the
		// slide ends.
		if( ! switchLock ){
			switchLock = true;

			_isopen = ! _isopen;

			if (_isopen) {
				showDetailSprite.SetActive(false);
				hideDetailSprite.SetActive(true);
				MonoSingleton<SceneManager>.instance.HideFooter( true );

			} else {
				showDetailSprite.SetActive(true);
				hideDetailSprite.SetActive(false);
				MonoSingleton<SceneManager>.instance.ShowFooter( true );
			}

			EventDelegate.Execute(onChange);
		} 
	}

	public void Unlock() {
		switchLock = false;
	}
}
