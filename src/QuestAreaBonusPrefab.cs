/*
 * Shows one campaign bonus label. Init hides the object when there is no campaign. Otherwise it
 * takes the text from the campaign's own format string or, failing that, a localized text chosen
 * by campaign type, and then sets the label color.
 */
using UnityEngine;

public class QuestAreaBonusPrefab : MonoBehaviour {
	[SerializeField]
	UILabel bonusLabel;

	QuestData.Campaign data;

	public QuestData.Campaign Data { get { return data; } }
	public void Init( QuestData.Campaign data ){
		this.data = data;

		// A null campaign hides the prefab and leaves the label untouched.
		gameObject.SetActive( data != null );
		if( data == null ){
			return;
		}

		string newLine = System.Environment.NewLine;
		string dropHexColor = "#FF0000";
		if( ! string.IsNullOrEmpty( data.format ) ){
			// The newline is passed as argument {0}, so the campaign format can place line breaks.
			bonusLabel.text = string.Format( data.format, newLine );
		}
		else {
			// A type not listed here leaves the label text as it was.
			switch( data.type ){
			case QuestData.Campaign.TYPE.EXP_UP:
				bonusLabel.text = Localization.Format( "QST_EXP_MULTIPUL_2_FORMAT", newLine );
				break;
			case QuestData.Campaign.TYPE.EXP_UP_HALF:
				bonusLabel.text = Localization.Format( "QST_EXP_MULTIPUL_1_5_FORMAT", newLine );
				break;
			case QuestData.Campaign.TYPE.GRAN_UP:
				bonusLabel.text = Localization.Format( "QST_GRAN_MULTIPUL_2_FORMAT", newLine );
				break;
			case QuestData.Campaign.TYPE.GRAN_UP_HALF:
				bonusLabel.text = Localization.Format( "QST_GRAN_MULTIPUL_1_5_FORMAT", newLine );
				break;
			case QuestData.Campaign.TYPE.DROP_UP:
				bonusLabel.text = Localization.Format( "QST_DROP_MULTIPUL_2_FORMAT", newLine );
				break;
			case QuestData.Campaign.TYPE.DROP_UP_HALF:
				bonusLabel.text = Localization.Format( "QST_DROP_MULTIPUL_1_5_FORMAT", newLine );
				break;
			case QuestData.Campaign.TYPE.QP_REDUCE:
				bonusLabel.text = Localization.Format( "QST_CONSUME_HALF_FORMAT", newLine );
				dropHexColor    = "#0000FF";
				break;
			}
		}

		// カラー指定がある場合は無理矢理上書き
		if( ! string.IsNullOrEmpty( data.colorcode ) ){
			dropHexColor = data.colorcode;
		}

		// カラーが指定されていたら色を指定しなおす
		Color newColor = new Color();
		// A colorcode overrides both the default and the QP_REDUCE color. An unparsable color
		// leaves the label color unchanged.
		if( ColorUtility.TryParseHtmlString( dropHexColor, out newColor ) ){
			bonusLabel.color = newColor;
		}
	}
}
