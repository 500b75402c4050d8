/// <summary>
/// The game's typewriter text effect: NGUI's TypewriterEffect (charsPerSecond, onFinished,
/// ResetToBeginning, Finish) is all its callers use.
/// </summary>
public class TypewriterEffectEx : TypewriterEffect
{
}
