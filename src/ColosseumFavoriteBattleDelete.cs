/// <summary>
/// Scene ColosseumFavoriteBattleDelete (opened when the favourites are full) is the favourite
/// battle list, where one is deleted to make room.
/// </summary>
public class ColosseumFavoriteBattleDelete : PopupFavoriteBattle
{
}
