/// <summary>A skill's or character's attribute, by the master data's numbers.</summary>
public enum AttrType
{
	NONE = 0,
	FIRE = 1,
	WATER = 2,
	TREE = 3,
	LIGHT = 4,
	DARK = 5,
	COSMOS = 6,
}
