/*
 * Internal survey question kinds numbered 1 to 3, with no zero member.
 */
namespace UserEnquete
{
	///<summary>アンケートタイプ</summary>
	internal enum EnqueteType
	{
		TEXT    = 1,
		SELECT  = 2,
		CHECK   = 3
	}
}
