/*
 * Fills one row of a personal ranking list as a header, a record or a border, according to
 * ItemInfo. Init shows the object for the type, then fills a header's text or a record's title,
 * score and rank. Attribute titles get a matching mark sprite, and priest titles are split into a
 * symbol and a name.
 */
namespace Ranking
{
	using UnityEngine;
	using System;

	public class MyRankItem : MonoBehaviour
	{
		public enum TYPE
		{
			NONE,
			HEADER,
			RECORD,
			BORDER,
		}

		/// <summary>
		/// Row description; data is read only for RECORD rows, and isSeparated controls the
		/// separator bar.
		/// </summary>
		public class ItemInfo
		{
			public TYPE         type;
			public COLRANKTYPE  rankType;
			public string       title;
			public SubTypeListData data;
			public bool         isSeparated = false;

			public ItemInfo(TYPE type, COLRANKTYPE rankType, string title, SubTypeListData data, bool isSeparated = false)
			{
				this.type        = type;
				this.rankType    = rankType;
				this.title       = title;
				this.data        = data;
				this.isSeparated = isSeparated;
			}
		}

		[SerializeField] GameObject headerObject     = null;
		[SerializeField] GameObject recordObject     = null;
		[SerializeField] GameObject borderSprite     = null;

		[SerializeField] UILabel    headerLabel     = null;
		[SerializeField] UISprite   attrSprite       = null;
		[SerializeField] UILabel    attrTitleLabel   = null;
		[SerializeField] UILabel    priestSymbolLabel= null;
		[SerializeField] UILabel    priestNameLabel  = null;
		[SerializeField] UILabel    titleLabel       = null;
		[SerializeField] UILabel    scoreLabel       = null;
		[SerializeField] UILabel    rankLabel        = null;
		[SerializeField] GameObject separateBar      = null;


		public void Init(ItemInfo info)
		{
			// A null info hides the header, record and border objects.
			if (info == null)
			{
				setEnable(TYPE.NONE);
				return;
			}

			setEnable(info.type);

			switch (info.type)
			{
				case TYPE.HEADER:
					headerLabel.text = info.title as string;
					break;

				case TYPE.RECORD:
					attrSprite.gameObject.SetActive(info.rankType               == COLRANKTYPE.ATTR);
					priestSymbolLabel.gameObject.SetActive(info.rankType        == COLRANKTYPE.PRIEST);
					// The plain title label shows only when neither the attribute nor the priest
					// layout applies.
					titleLabel.gameObject.SetActive(attrSprite.gameObject.activeSelf == false && priestSymbolLabel.gameObject.activeSelf == false);

					if (info.rankType == COLRANKTYPE.ATTR)
					{
						// The attribute name is the title text before the localized attribute
						// word. If that word is missing or starts the title (index 0 or less),
						// only the first character is used; with the word at index 4, the first
						// four characters are compared.
						var index = info.title.IndexOf(Localization.Get("CMN_ATTR"));
						var type  = info.title.Substring(0, index <= 0 ? 1 : index);
						if (type == Localization.Get("CMN_ATTR_FIRE"))
						{
							attrSprite.spriteName = "attr1";
						}
						else if (type == Localization.Get("CMN_ATTR_WATER"))
						{
							attrSprite.spriteName = "attr2";
						}
						else if (type == Localization.Get("CMN_ATTR_TREE"))
						{
							attrSprite.spriteName = "attr3";
						}
						else if (type == Localization.Get("CMN_ATTR_LIGHT"))
						{
							attrSprite.spriteName = "attr4";
						}
						else if (type == Localization.Get("CMN_ATTR_DRAK"))
						{
							// If no attribute name matches, the sprite keeps whatever name it had
							// before.
							attrSprite.spriteName = "attr5";
						}
						attrTitleLabel.text = info.title;
					}
					else if (info.rankType == COLRANKTYPE.PRIEST)
					{
						var index             = info.title.IndexOf(Localization.Get("RKG_OF_PRIEST"));
						// The symbol runs from the start up to three characters past the found
						// word, or is the first character when the index is 0 or less. The name
						// starts three characters past it, or is the whole title when the word is
						// absent; index 2 gives a symbol of characters 0–4 and a name from 5.
						priestSymbolLabel.text= info.title.Substring(0, index <= 0  ? 1 : index + 3);
						priestNameLabel.text  = info.title.Substring(index <= -1 ? 0 : index + 3);
					}
					else
					{
						titleLabel.text = info.title;
					}

					scoreLabel.text = info.data.point;
					// A rank of 0 shows the localized hyphen instead of a number.
					rankLabel.text  = info.data.rank == 0 ? Localization.Get("CMN_FULL_WIDTH_HYPHEN") : info.data.rank.ToString() + Localization.Get("CMN_RANK_UNIT");
						separateBar.SetActive(info.isSeparated);
					break;
			}
		}

		/// <summary>
		/// TYPE.NONE hides all three objects.
		/// </summary>
		private void setEnable(TYPE type)
		{
			headerObject.SetActive (type == TYPE.HEADER);
			recordObject.SetActive (type == TYPE.RECORD);
			borderSprite.gameObject.SetActive(type == TYPE.BORDER);
		}
	}
}
