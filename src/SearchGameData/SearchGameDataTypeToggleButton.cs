/*
 * One search-mode button: a tap reports its configured mode through onTapThisButton, and the owner
 * then recolors every button.
 */
namespace SearchGameData {
	using System;
	using UnityEngine;
	public class SearchGameDataTypeToggleButton:MonoBehaviour {
		[SerializeField]
		SEARCH_TYPE searchType;
		[SerializeField]
		UIWidget button;
		[SerializeField]
		UILabel label;

		internal Action<SEARCH_TYPE> onTapThisButton;

		public void OnTapThisButton() {
			if( this.onTapThisButton != null ) {
				this.onTapThisButton( this.searchType );
			}
		}

		internal void OnResultTapThisButton( SEARCH_TYPE selectedType ) {
			// The selected mode's button turns white, all others gray.
			var hireColor = ( selectedType != this.searchType ) ? Color.gray : Color.white;
			this.label.color = hireColor;
			this.button.color = hireColor;
		}
	}
}
