/*
 * Subtype list item whose data setter also sets the attribute mark from the numeric sub_type and
 * shows the title; a non-numeric sub_type throws on parse.
 */
namespace Ranking
{
	using UnityEngine;

	public class RankingAttrItem : RankingSubtypeItem
	{
		[SerializeField] UISprite attrSprite = null;
		[SerializeField] UILabel  attrLabel  = null;

		public override SubTypeListData data
		{
			set
			{
				_data = value;
				attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(int.Parse(_data.sub_type));
				attrLabel.text        = _data.title;
			}
			get
			{
				return _data;
			}
		}
	}
}
