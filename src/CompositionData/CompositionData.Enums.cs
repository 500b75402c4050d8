/*
 * Payment, material, status and book enums, plus CompMaterial, which lets any material object
 * report its MATERIALTYPE.
 */
namespace CompositionData
{
	public enum PAYTYPE
	{
		NONE,
		GRAN,
		COIN,
		JEWEL
	}

	public enum MATERIALTYPE
	{
		CHAR,
		ACCS,
		BOOK,
		ITEM
	}

	public enum EXESTATUS
	{
		STS_OK,
		STS_NOGRAN,
		STS_NOCOIN,
		STS_NOBASE,
		STS_NOMATERIAL,
		STS_OVERMATERIAL,
		STS_NOITEM,
		STS_SAME_MATERIAL,
		STS_ERR_MATERIAL,
		STS_NO_LIMIT_BREAK
	}

	public enum BOOKTYPE
	{
		ACTION = 1,
		ABILITY
	}

	public interface CompMaterial
	{
		CompositionData.MATERIALTYPE matType { get; }
	}
}
