/*
 * Internal game enums; CharacterRarity and SkillRarity use spaced numbers, so ordering comparisons
 * rank by those numbers, and ints falling in the gaps have no name.
 */
namespace Definition
{
	internal enum ATTR
	{
		NONE,
		FIRE,
		WATER,
		TREE,
		LIGHT,
		DARK,
		GOD
	}

	internal enum CharacterRarity
	{
		N = 10,
		HN = 20,
		R = 30,
		UR = 50,
		GOD = 60,
		SGOD = 65,
		MR = 90
	}

	internal enum RateBattleStage
	{
		NONE,
		BRONZE,
		SILVER,
		GOLD,
		MITHRIL,
		DIAMOND,
		MASTER,
		LEGEND
	}

	internal enum SkillRarity
	{
		C = 10,
		C_PLUS = 15,
		B = 20,
		B_PLUS = 25,
		A = 30,
		A_PLUS = 35,
		S = 40,
		S_PLUS = 45,
		SS = 50,
		SSS = 60,
		INFINITY = 70
	}
}
