/// <summary>
/// Lets an animation value be compared with a name through CharaAnimAttribute.
/// </summary>
public static class CharaAnimExtention
{
    public static bool IsEqual(this CHRANIM anim, string name)
    {
        return CharaAnimAttribute.IsEqualAnim(anim, name);
    }
}
