/// <summary>
/// Delegate type whose handlers receive a SkeletonRenderer as their only argument.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);
