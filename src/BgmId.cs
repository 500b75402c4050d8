/// <summary>
/// Music ids: the value is the id of the music's asset bundle ("bgm/{value}"). None plays nothing new,
/// Stop stops the music; only positive values name music.
/// </summary>
public enum BgmId
{
	Stop = -1,
	None = 0,
	Title = 1,
	QuestGround = 2,
}
