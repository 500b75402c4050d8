/// <summary>
/// Drop slot that holds one accessory record and shows it through the AccessoryIcon on dropIcon.
/// InitIcon stores the data it is given and shows or hides that icon. Disabling the slot or calling
/// ClearIcon drops the record, which makes the base class's isActive false and stops its callbacks.
/// </summary>
public class PartyDropAccessory : PartyDropIcon {

	public AcceEquipData.Accessory iconData { get; set; }

	private AccessoryIcon _accsIcon;
	private AccessoryIcon accsIcon {
		get {
			// The component is looked up on first use and then kept.
			return _accsIcon ?? ( _accsIcon = dropIcon.GetComponent<AccessoryIcon>() );
		}
	}

	private AccessoryIconAsset asset;

	public void SetAsset( AccessoryIconAsset asset ) {
		this.asset = asset;
	}

	public override object GetData() {
		return iconData;
	}
	public override string GetID() {
		return iconData == null? null : iconData.eid;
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
			// An object of another type casts to null, so the icon is hidden. Passing null keeps
			// and redraws the current record.
			iconData = data as AcceEquipData.Accessory;
		}

		if( iconData != null ) {
			accsIcon.gameObject.SetActive( true );
			accsIcon.transform.localScale = baseScale;
			accsIcon.Init( iconData, asset );
			if (iconData.sortDispParam != null && iconData.sortDispParam.Length > 0)
			{
				accsIcon.SetSecondName(iconData.sortDispParam);
			}
		} else {
			accsIcon.gameObject.SetActive( false );
		}
	}

	public override void ClearIcon() {
		iconData = null;
	}
}
