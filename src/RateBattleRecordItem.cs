/*
 * Fills one record row, either as a title with plain text and the stage sprite hidden, or as a
 * title with a stage shown through RankItem.SetStage.
 */
using UnityEngine;

public class RateBattleRecordItem : MonoBehaviour
{
	[SerializeField]UILabel titleLabel;
	[SerializeField]UILabel textLabel;
	[SerializeField]UISprite stageSprite;

	public void SetItem( string title, string text )
	{
		titleLabel.text = title;
		textLabel.text = text;
		stageSprite.gameObject.SetActive( false );
	}
	public void SetStageIntoItem( string title, int stage )
	{
		stageSprite.gameObject.SetActive( true );
		titleLabel.text = title;
		RateBattle.RankItem.SetStage( stageSprite, textLabel, stage );
	}
}
