/*
 * Character subtype entry: assigning data reads sub_type as a character id, looks the character up
 * in DataManager and shows its icon, name and byword.
 */
using UnityEngine;

namespace Ranking
{
	public class RankingMikoItem : RankingSubtypeItem
	{
		[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("icon")] 
		private PlainCharacterIcon icon;

		[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("nameLabel")] 
		private UILabel nameLabel;

		[SerializeField, UnityEngine.Serialization.FormerlySerializedAs("descLabel")] 
		private UILabel descLabel;

		public override SubTypeListData data
		{
			get
			{
				return this._data;
			}
			set
			{
				this._data = value;

				var characterId = int.Parse(this._data.sub_type);

				var charcter = MonoSingleton<DataManager>.instance.GetCharacter(characterId);

				if (charcter != null)
				{
					var param = new CharacterIconBase.Data()
					{
						mid = characterId,
						attr = charcter.attr,
						rare = charcter.rare,
					};
					icon.Init(param, iconAsset);

					nameLabel.text = charcter.name;
					descLabel.text = charcter.byword;
				}
				else
				{
					// Unknown ids give an empty icon and blank labels; a non-numeric sub_type
					// throws in int.Parse before the lookup.
					icon.Init(null, iconAsset);
					nameLabel.text = string.Empty;
					descLabel.text = string.Empty;
				}
			}
		}
	}
}
