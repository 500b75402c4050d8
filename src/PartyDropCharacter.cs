/// <summary>
/// Drop slot for one party character, shown through the CharacterIcon on dropIcon. InitIcon loads
/// the record and shows or hides the icon, and setting isEnable to false clears the record.
/// </summary>
public class PartyDropCharacter : PartyDropIcon {
	public PartyData.ListChar iconData { get; set; }

	private CharacterIcon _charaIcon;
	private CharacterIcon charaIcon {
		get {
			// Fetched once, the first time it is needed, and kept after that.
			return _charaIcon ?? ( _charaIcon = dropIcon.GetComponent<CharacterIcon>() );
		}
	}

	private CharacterIconAsset asset;

	public void SetAsset(CharacterIconAsset asset) {
		this.asset = asset;
	}

	public override object GetData() {
		return iconData;
	}
	public override string GetID() {
		return iconData == null ? null : iconData.cid;
	}

	public override bool isEnable {
		get {
			return _isEnable;
		}
		set {
			_isEnable = value;
			if( !_isEnable ) {
				ClearIcon();
			}
		}
	}

	public override void InitIcon( object data ) {
		if( data != null ) {
			// A null argument keeps the current record, so InitIcon(null) only redraws it.
			iconData = data as PartyData.ListChar;
		}
		if( iconData != null ) {
			charaIcon.gameObject.SetActive( true );
			charaIcon.transform.localScale = baseScale;
			charaIcon.Init( iconData, asset );
			// A null or empty sortDispParam leaves the second name as Init set it.
			if( iconData.sortDispParam != null && iconData.sortDispParam.Length > 0 ) {
				charaIcon.SetSecondName( iconData.sortDispParam );
			}
		} else {
			charaIcon.gameObject.SetActive( false );
		}
	}

	public override void ClearIcon() {
		iconData = null;
	}
}
