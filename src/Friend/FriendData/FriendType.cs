/*
 * Friend categories numbered from 1, so 0 has no name.
 */
namespace Friend.FriendData
{
	public enum FriendType
	{
		NORMAL = 1,
		BEST
	}
}
