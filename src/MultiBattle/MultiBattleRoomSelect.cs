/*
 * Offers the choice of creating a room, finding one, or going back home, with a title picked by
 * the current room type. Each choice sets roomOwner where needed and switches panels through
 * SetContent; nothing is loaded, so IsReady reports ready at once.
 */
using UnityEngine;

namespace MultiBattle
{
	using Commons;
	/***********************************************************************************************************/
	/// <summary>
	/// ロビー選択遷移
	/// </summary>
	public class MultiBattleRoomSelect : MultiBattlePanel
	{
		/***********************************************************************************************************/
		[SerializeField]
		private AssetBundleLoader		loader = null;
		[SerializeField]
		private UISprite				titleSprite = null;
		/***********************************************************************************************************/
		public override bool IsReady(){ return true; }
		public override void OnLoadAsset(){}
		/***********************************************************************************************************/
		public override void OnActive()
		{
			// PRIVATE rooms get the friend title; every other type gets the other title.
			if(roomType == ROOMTYPE.PRIVATE){
				titleSprite.spriteName = "multi_btn_friend";
			}
			else{
				titleSprite.spriteName = "multi_btn_other";
			}
		}
		/***********************************************************************************************************/
		public void OnPressButton(GameObject go)
		{
			switch(go.name){
			case "create":
				// Creating marks the player as owner before mode selection, and finding marks them
				// as a member before the room list opens.
				roomOwner = OWNERSHIP.OWNER;
				SetContent(CONTENT.MODESELECT);
				break;

			case "find":	// 検索して入室する
				roomOwner = OWNERSHIP.MEMBER;
				SetContent(CONTENT.ROOMFIND);
				break;

			case "return":
				SetContent(CONTENT.HOME);
				break;
			}
		}
		/***********************************************************************************************************/
		public override void OnInActive()
		{
		}
		/***********************************************************************************************************/
	}
}
