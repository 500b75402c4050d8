/// <summary>
/// The Colosseum scene's boot parameter, kept here so it outlives the scene (Colosseum.bootParam).
/// </summary>
public partial class DataManager
{
	public ColosseumData.ColosseumBootParam colosseumParam;

	partial void ResetSession()
	{
		colosseumParam = null;
	}
}
