using UnityEngine;

/// <summary>
/// Sprite names of the common atlas, worked out from an attribute (1 fire, 2 water, 3 tree,
/// 4 light, 5 dark, 6 god) or a rarity (10, 20, ... 90; 65 is the S god rarity), and the
/// attributes' names and colours.
/// </summary>
public static class CommonAtlasSprite
{
	public enum ATTR
	{
		NONE,
		FIRE,
		WATER,
		TREE,
		LIGHT,
		DARK,
		GOD,
	}

	public enum SCALE
	{
		SMALL,
		NORMAL,
		LARGE,
	}

	/// <summary>An attribute, its display name and its colour (bytes, as colour tags print them).</summary>
	public class AttrInfo
	{
		public ATTR attr;
		public string name;
		public Color32 col;
	}

	private static readonly string[] attrNames = { "none", "fire", "water", "tree", "light", "dark", "god" };
	private static readonly string[] attrLabels = { "無", "火", "水", "木", "光", "闇", "神" };
	private static readonly Color[] attrColors =
	{
		new Color(0.6f, 0.6f, 0.6f), new Color(0.9f, 0.2f, 0.1f), new Color(0.1f, 0.4f, 0.9f), new Color(0.2f, 0.7f, 0.2f),
		new Color(1f, 0.85f, 0.2f), new Color(0.5f, 0.2f, 0.7f), new Color(1f, 1f, 1f),
	};

	/// <summary>The attribute as a number 0..6 (unknown values read as 0, none).</summary>
	public static int ConvertAttr(int attr)
	{
		return 0 <= attr && attr < attrNames.Length ? attr : 0;
	}

	public static string AttrName(int attr)
	{
		return attrNames[ConvertAttr(attr)];
	}

	internal static string AttrName(Definition.ATTR attr)
	{
		return AttrName((int)attr);
	}

	public static AttrInfo GetAttrInfo(int attr)
	{
		int a = ConvertAttr(attr);
		return new AttrInfo { attr = (ATTR)a, name = attrLabels[a], col = attrColors[a] };
	}

	public static Color GetAttrColor(int attr)
	{
		return attrColors[ConvertAttr(attr)];
	}

	public static string GetAttrMarkSpriteName(int attr)
	{
		return "attr_" + AttrName(attr);
	}

	public static string AttrSpriteName(int attr, SCALE scale)
	{
		return "attr_" + AttrName(attr) + ScaleSuffix(scale);
	}

	public static string AwakeSpriteName(int awake, SCALE scale)
	{
		return "awake" + awake + ScaleSuffix(scale);
	}

	public static string SkillAttrSpriteName(int attr)
	{
		return "skillattr_" + AttrName(attr);
	}

	public static string SkillAttrBlankSpriteName()
	{
		return "skillattr_blank";
	}

	public static string SkillPlateName(int attr, bool small = false)
	{
		return "skillplate_" + AttrName(attr) + (small ? "_s" : string.Empty);
	}

	public static string AbilityPlateName(int attr, bool small = false)
	{
		return "abilityplate_" + AttrName(attr) + (small ? "_s" : string.Empty);
	}

	public static string GetAbilityPlateName(int attr)
	{
		return AbilityPlateName(attr);
	}

	public static string MonsterIconFrameSpriteName(int attr)
	{
		return "monsterframe_" + AttrName(attr);
	}

	/// <summary>The rarity mark; plus marks a rarity raised above the master's, small the small mark.</summary>
	public static string RareSpriteName(int rare, bool plus = false, bool small = false)
	{
		return "rare" + rare + (plus ? "p" : string.Empty) + (small ? "_s" : string.Empty);
	}

	public static string SkillRareSpriteName(int rare, bool small = false)
	{
		return "skillrare" + rare + (small ? "_s" : string.Empty);
	}

	/// <summary>The rarity's name (10 N, 20 R, 30 SR, 40 SSR, 50 UR, 60 GOD, 65 SGOD, ...), "+" when raised.</summary>
	public static string CharRarityName(int rare, bool plus = false)
	{
		string name;
		switch (rare)
		{
		case 10: name = "N"; break;
		case 20: name = "R"; break;
		case 30: name = "SR"; break;
		case 40: name = "SSR"; break;
		case 50: name = "UR"; break;
		case 60: name = "GOD"; break;
		case 65: name = "SGOD"; break;
		default: name = "R" + rare; break;
		}
		return plus ? name + "+" : name;
	}

	private static string ScaleSuffix(SCALE scale)
	{
		return scale == SCALE.SMALL ? "_s" : scale == SCALE.LARGE ? "_l" : string.Empty;
	}
}
