/*
 * One recipient row in the send list. Assigning data fills the icon, name, title, rank, friend
 * marker and a relative last-play label, and a tap passes the row itself to onTapUser.
 */
using UnityEngine;
using ItemList;

/// <summary>
/// 贈り相手選択画面のリストの1ユーザー分
/// </summary>

public class ItemSendUser : MonoBehaviour
{
	public delegate void OnTapUser(ItemSendUser user);

	public OnTapUser onTapUser;

	/// <summary>
	/// 表示のオブジェクド
	/// </summary>
	public CharacterIconBase charIcon;
	public UILabel userName;
	public UILabel userTitle;
	public UILabel userRank;

	public UISprite friend;	// フレンド表示

	/// <summary>
	/// 最終プレイの表示
	/// </summary>
	public UILabel statusLabel;

	private ItemListData.SendUser _data;
  
	/// <summary>
	/// Userのデータ
	/// </summary>
	public ItemListData.SendUser data
	{
		get { return _data; }
		set
		{
			_data = value;
			if( _data != null )
			{
				// Uses asset, so the owner must set asset before assigning data.
				charIcon.Init( _data, asset, null );
				userName.text		= _data.name;
				userTitle.text		= TitleData.GetTitle( _data.title1, _data.title2 ).name;
				userRank.text		= _data.level.ToString();
				switch(_data.relation)
				{
				case MypageData.Relation.MutualFollow:
					friend.spriteName = "user_data_friend_on_light";
					break;
				case MypageData.Relation.Follow:
					friend.spriteName = "user_data_friend_on";
					break;
				default:
					// Any relation other than the two follow states clears the sprite name.
					friend.spriteName = string.Empty;
					break;
				}

				// 最終プレイ日時
				var last  = UnixTime.FromUnixTime( _data.lastplay );
				// The elapsed time is truncated to whole seconds, then the coarsest nonzero unit
				// is shown: 26 hours gives 1 day, and 90 minutes gives 1 hour.
				var delay = System.TimeSpan.FromSeconds( (long)(System.DateTime.Now - last).TotalSeconds );
				if( delay.Days > 0 )
				{
					statusLabel.text = string.Format("最終ログイン {0}日前", delay.Days);
				}
				else if( delay.Hours > 0 )
				{
					statusLabel.text = string.Format("最終ログイン {0}時間前", delay.Hours);
				}
				else
				{
					var time = delay.Minutes;
					// Anything under one minute still reads as 1 minute, never 0.
					if( time == 0 )
						time = 1;
					statusLabel.text = string.Format("最終ログイン {0}分前", time);
				}
			}
		}
	}

	[HideInInspector]
	public CharacterIconAsset asset;


	/// <summary>
	/// タップ時のコールバック
	/// </summary>
	public void OnTap()
	{
		if (this.onTapUser != null)
		{
			this.onTapUser.Invoke(this);
		}
	}

	private void OnDisable()
	{
		// Scale is reset to one whenever the row is disabled.
		this.transform.localScale = Vector3.one;
	}
}
