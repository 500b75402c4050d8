/*
 * Maps ranking scene parameters to categories, categories to the enum type that names their
 * subtypes, and categories to display info made of flag name, title and bottom color. RankingUtil
 * keeps a fixed table with a default entry for any other category. ToEnumString combines the type
 * mapping with enum-to-text conversion and returns an empty string on any failure.
 */
namespace Ranking
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;

	public static class RankingExtention
	{
		/// <summary>
		/// All four colosseum variants share one category; any unlisted parameter gives NONE.
		/// </summary>
		public static RANKCATEGORY convertToRankCategoryFrom(this AddSceneParam sceneParam)
		{
			switch (sceneParam)
			{
				case AddSceneParam.COLOSSEUM_MONTHLY:
				case AddSceneParam.COLOSSEUM_WEEKLY:
				case AddSceneParam.COLOSSEUM_DAILY:
				case AddSceneParam.COLOSSEUM_MANIAC:
					return RANKCATEGORY.COLOSSEUM;

				case AddSceneParam.ROOKIE_REALTIME:
				case AddSceneParam.ROOKIE_HISTORY:
					return RANKCATEGORY.ROOKIE;

				case AddSceneParam.EVENT_PERSONAL:
					return RANKCATEGORY.EVENT;

				case AddSceneParam.EVENT_GUILD:
					return RANKCATEGORY.GUILD;

				case AddSceneParam.EVENT_GUILD_INTERNAL:
					return RANKCATEGORY.GUILDINSIDE;

				case AddSceneParam.FAVORITE_SKILL:
					return RANKCATEGORY.SKILL;
				case AddSceneParam.FAVORITE_ABILITY:
					return RANKCATEGORY.ABILITY;
				case AddSceneParam.FAVORITE_CHARACTER:
					return RANKCATEGORY.CHARACTER;

				case AddSceneParam.MY_RANKING:
					return RANKCATEGORY.MYRANK;

				default:
					return RANKCATEGORY.NONE;
			}
		}

		/// <summary>
		/// Categories without a listed subtype enum, such as SKILL, return null.
		/// </summary>
		public static Type ToRankingType(this RANKCATEGORY category)
		{
			switch (category)
			{
				case RANKCATEGORY.COLOSSEUM:
				case RANKCATEGORY.ROOKIE:
					return typeof(COLRANKTYPE);
				case RANKCATEGORY.RAID:
					return typeof(RAIDRANKTYPE);
				case RANKCATEGORY.GUILD:
					return typeof(GUILDRANKTYPE);
				case RANKCATEGORY.CHARACTER:
					return typeof(CHARARANKTYPE);
				case RANKCATEGORY.EVENT:
					return typeof(EVENTRANKTYPE);
				default:
					return null;
			}
		}
	}

	public class CategoryInfo
	{
		public enum CATEGORY_TYPE { CATEGORY_TOTAL }
		public string flagName;
		public string titleName;
		public Color bottomColor;

		/// <summary>
		/// The Color32 value is converted implicitly to Color, so 0xFF becomes 1.0.
		/// </summary>
		public CategoryInfo(string flagName, string titleName, Color32 bottomColor)
		{
			this.flagName    = flagName;
			this.titleName   = titleName;
			this.bottomColor = bottomColor;
		}
	}

	public class RankingUtil
	{
		/// <summary>
		/// Shared static table; CategoryInfo is a mutable class returned by reference, so changing
		/// a returned entry changes every later lookup for that category.
		/// </summary>
		private static Dictionary<RANKCATEGORY, CategoryInfo> categoryInfo = new Dictionary<RANKCATEGORY, CategoryInfo>
		{
			{ RANKCATEGORY.COLOSSEUM,   new CategoryInfo("red",    "colosseum", new Color32(0xFE, 0x3B, 0x15, 0xFF)) },
			{ RANKCATEGORY.ROOKIE,      new CategoryInfo("green",  "rookie",    new Color32(0x15, 0xFE, 0x46, 0xFF)) },
			{ RANKCATEGORY.CHARACTER,   new CategoryInfo("blue",   "character", new Color32(0x69, 0x9E, 0xFF, 0xFF)) },
			{ RANKCATEGORY.EVENT,       new CategoryInfo("orange", "event",     new Color32(0xB2, 0x54, 0x00, 0xFF)) },
			{ RANKCATEGORY.GUILD,       new CategoryInfo("purple", "guild",     new Color32(0x93, 0x8B, 0xFF, 0xFF)) },
		};
		/// <summary>
		/// Used for every category missing from the table, such as SKILL, which gets flag "red" and
		/// an empty title.
		/// </summary>
		private static CategoryInfo defaultItemInfo = new CategoryInfo("red", string.Empty, new Color32(0xFE, 0x3B, 0x15, 0xFF));


		public static CategoryInfo GetCategoryInfo(RANKCATEGORY category)
		{
			CategoryInfo info;
			if (!categoryInfo.TryGetValue(category, out info))
			{
				info = defaultItemInfo;
			}
			return info;
		}

		public static string GetTitleName(RANKCATEGORY category)
		{
			return GetCategoryInfo(category).titleName;
		}

		public static string GetFlagName(RANKCATEGORY category)
		{
			return GetCategoryInfo(category).flagName;
		}

		public static Color GetBottomColor(RANKCATEGORY category)
		{
			return GetCategoryInfo(category).bottomColor;
		}


		/// <summary>
		/// For a category whose ToRankingType is null, Enum.ToObject throws and the catch below
		/// returns an empty string.
		/// </summary>
		public static string ToEnumString(RANKCATEGORY category, int type)
		{
			return ToEnumString(category.ToRankingType(), type);
		}
		public static string ToEnumString(Type type, int value)
		{
			// Any failure in conversion or text lookup gives an empty string instead of an
			// exception.
			try
			{
				return ((Enum)Enum.ToObject(type, value)).ToText();
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}
	}
}
