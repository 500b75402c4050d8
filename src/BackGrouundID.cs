/// <summary>
/// The shared background a scene shows; None leaves the background as it is.
/// </summary>
public enum BackGrouundID
{
	None,
}
