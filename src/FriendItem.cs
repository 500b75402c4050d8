/*
 * Base friend row: Init stores the user and fills name, level, last play, title and icon. OnDetail
 * opens that user's profile by uid.
 */
using UnityEngine;

public class FriendItem : MonoBehaviour {

	public delegate void OnFriendOperation(FriendData.FriendUser user);
	public delegate void OnFriendOperationError(FriendData.FriendUser user,int err);


	public CharacterIconBase icon;

	public UILabel userName;
	public UILabel rank;
	public UILabel lastPlay;
	public UILabel title;

	protected FriendData.FriendUser user;

	public virtual void Init(FriendData.FriendUser user,CharacterIconAsset charIconAsset){
		this.user = user;

		userName.text = user.name;
		rank.text = user.level.ToString ();

		// lastPlay is read as minutes: 45 shows as minutes, 90 as 1 hour and 1500 as 1 day, with
		// integer division dropping remainders.
		if (user.lastPlay < 60) {
			lastPlay.text = user.lastPlay.ToString () + "分前";
		} else if (user.lastPlay < 60 * 24) {
			lastPlay.text = (user.lastPlay / 60) + "時間前";
		} else {
			lastPlay.text = (user.lastPlay / (60 * 24)) + "日前";
		}

		title.text = user.titleData.name;

		icon.Init (user,charIconAsset,null);
	}

	public void OnDetail(){
		MonoSingleton<SceneManager>.instance.AddScene (SceneId.CharacterProfile, user.uid.ToString ());
	}

}
