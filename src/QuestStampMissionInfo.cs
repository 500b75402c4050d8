/*
 * Renders one stamp mission row: a localized title built from the stamp's type and condition, plus
 * a star sprite, a clear mark and a title color that differ between cleared and uncleared stamps.
 */
using UnityEngine;

public class QuestStampMissionInfo : MonoBehaviour
{
	// ============================================================
	[SerializeField] private UILabel titleLabel = null;
	[SerializeField] private UISprite clearMark = null;
	[SerializeField] private UISprite starMark  = null;

	// ============================================================
	public void Init( QuestData.Stamp data, int clear_num = 0 )
	{
		Color color = new Color();
		this.titleLabel.text = StampMissionTitle( data, clear_num );

		if( data.clear )
		{
			// When present, the clear mark's Animation component is disabled for cleared stamps.
			var tweenAlpha = this.clearMark.gameObject.GetComponent<Animation>();
			if( tweenAlpha != null ) tweenAlpha.enabled = false;

			// If the color string does not parse, the label keeps its previous color.
			if( ColorUtility.TryParseHtmlString("#0091A6", out color) ) this.titleLabel.color = color;
			this.clearMark.gameObject.SetActive( true );
			this.starMark.spriteName = "quest_star_icon_on";
		}
		else
		{
			if( ColorUtility.TryParseHtmlString("#45312C", out color) ) this.titleLabel.color = color;
			this.clearMark.gameObject.SetActive( false );
			this.starMark.spriteName = "quest_star_icon_off";
		}
	}

	/// <summary>
	/// Shows the clear mark alone, leaving the star sprite and title color unchanged.
	/// </summary>
	public void SetMark()
	{
		this.clearMark.gameObject.SetActive( true );
	}

	private string StampMissionTitle( QuestData.Stamp data, int clear_num )
	{
		string titleStr  = string.Empty;
		string cond_s    = "????";
		// The format key is the stamp type name added to a fixed prefix, so each type needs its
		// own localization entry.
		string fmtString = Localization.Get( "QSTAMP_TITLE_FMT_" + data.type.ToString() );

		switch( data.type )
		{
			case QuestData.Stamp.TYPE.MONSTER:
				{
					cond_s = data.name;
					titleStr = string.Format( fmtString, cond_s );
				}
				break;

			case QuestData.Stamp.TYPE.ALLRARITY:
				{
					// A rarity missing from RarityString leaves the title as an empty string.
					if( MasterData.Character.RarityString.ContainsKey( data.cond ) )
					{
						cond_s = MasterData.Character.RarityString[data.cond];
						titleStr = string.Format( fmtString, cond_s );
					}
				}
				break;

			case QuestData.Stamp.TYPE.ALLATTR:
				{
					var attrStr = Localization.Get("ATTR" + data.cond);
					// Falls back to the "????" placeholder when the attribute text is empty.
					if(!string.IsNullOrEmpty(attrStr)) {
						cond_s = attrStr;
					}
					titleStr = string.Format(fmtString, cond_s);
				}
				break;

			case QuestData.Stamp.TYPE.NUMCLEAR:
				{
					// The progress count is capped at the target: with cond 3, clear_num 5 gives
					// arguments 3 and 3, and clear_num 2 gives 3 and 2.
					titleStr = string.Format( fmtString, data.cond, (clear_num <= data.cond) ? clear_num : data.cond );
				}
				break;

			default:
				{
					titleStr = string.Format( fmtString, data.cond );
				}
				break;
		}

		return titleStr;
	}
}
