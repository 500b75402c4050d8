/*
 * Interface whose two methods each receive a DranonexPanel to set up.
 */
namespace Dranonex
{
	///<summary>信仰全ダイアログ表示用インタフェース</summary>
	public interface IDranonexPanel
    {
		void SetTop(DranonexPanel panel);
		void SetFavorite(DranonexPanel panel);
    }
}
