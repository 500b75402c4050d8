/*
 * Shows one user's profile screen. OnStartScene picks the user id, falling back to the local
 * player's uid when the scene gets none, and RequestProfileData posts it to the profile endpoint.
 * OnReceiveProfile fills labels, panels and buttons from the response and queues icon and
 * illustration assets on the shared loader. OnLoadAsset then reveals the panel and builds the
 * favorite and party icons. Edits made through popups and child scenes (name, comment, title,
 * favorite, guild) finish by calling RequestProfileData again, so the screen is rebuilt from fresh
 * server data, while friend actions change friend_type and friend_status locally and redraw
 * through changeFriendBtn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using CharacterProfileData;

public class CharacterProfile : MonoBehaviour
{
	[SerializeField]
	AssetBundleLoader			loader;
	[SerializeField]
	GameObject					mainPanel;
	[SerializeField]
	GameObject					selfPanel;
	[SerializeField]
	GameObject					otherPanel;
	[SerializeField]
	GameObject					adjustFooter;
	[SerializeField]
	UILabel						userName;
	[SerializeField]
	List<UILabel>				userTrophy = new List<UILabel>();
	[SerializeField]
	Commons.UserTitlePrefab		userTitle;
	[SerializeField]
	GameObject					stagePanel;
	[SerializeField]
	UISprite					stageSprite;
	[SerializeField]
	UILabel						stageLabel;
	[SerializeField]
	UIGrid						trophyGrid;
	[SerializeField]
	UILabel						totalPower;
	[SerializeField]
	UILabel						guildName;
	[SerializeField]
	UILabel						userLevel;
	[SerializeField]
	UISlider					levelSlider;
	[SerializeField]
	UILabel						nextLevel;
	[SerializeField]
	CharacterIconBase			favIcon;
	[SerializeField]
	UITexture					favTexture;
	[SerializeField]
	UILabel						commentLabel;
	[SerializeField]
	UILabel						commentUpdateLabel;
	[SerializeField]
	PopupProfileNameEdit		nameEditPopup;
	[SerializeField]
	PopupProfileCommentEdit		commentEditPopup;
	[SerializeField]
	PopupGuildConfirm			guildConfirmPopup;
	[SerializeField]
	List<CharacterIconBase>		characters = new List<CharacterIconBase>();

	[SerializeField]
	UILabel friendBtnLabel;
	[SerializeField]
	UIButton guildBtn;
	[SerializeField]
	GameObject messageBtn;
	[SerializeField]
	UISprite heartSprite;
	[SerializeField]
	GameObject removeConfirmPopup;

	[SerializeField]
	UITable gpgsTable;
	[SerializeField]
	GameObject gpgsAchievementBtn;
	[SerializeField]
	UISprite bgSprite;
	[SerializeField]
	GameObject barObject;
	/// <summary>
	/// Not reset by OnReceiveProfile, so a reload whose response lacks "favorite" keeps the
	/// character from the earlier response.
	/// </summary>
	CharacterProfileData.Char	favoriteChara;
	List<CharacterProfileData.Party>					parties = new List<CharacterProfileData.Party>();
	CharacterIconAsset			iconAsset;
	string userID;
	/// <summary>
	/// Party id from the response; OnLoadAsset subtracts one to index parties.
	/// </summary>
	int mainpid;
	CharacterProfileData.Guild guildInfo;
	User userInfo;
	bool is_same_guild_member;
	/// <summary>
	/// A nonzero friend_type makes the friend button offer release and open the remove
	/// confirmation; friend_status chooses which request endpoint OnPressFriend calls.
	/// </summary>
	int friend_type;
	int friend_status;

	void Awake()
	{
		// Kept hidden until OnLoadAsset, so labels are not shown half-filled while data and assets
		// load.
		mainPanel.gameObject.SetActive(false);
		// Icon ids queued on iconAsset are fetched through this same loader when loader.Load runs.
		iconAsset = new CharacterIconAsset(loader);
	}

	// SceneRootのタイミングで呼び出される
	public void OnStartScene(object param)
	{
		// A non-string or missing param gives null here, which falls through to the player's own
		// uid.
		userID = param as string;

		if( string.IsNullOrEmpty(userID) == true )
		{
			userID = MonoSingleton<DataManager>.instance.playerData.uid;
		}

		RequestProfileData();
	}

	public void RequestProfileData()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "home/profile/";
		service.onRecieveResponse += this.OnReceiveProfile;

		service.request.param.Add("uid", userID);

		// The request's own loading display is turned off and the connect indicator is shown
		// instead; OnLoadAsset hides it.
		service.isLoading = false;
		ProtocolManager.Request(service);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
	}

	public void OnReceiveProfile(ProtocolService.ProtocolServiceBase service)
	{
		// Clearing the loader and parties first stops a reload from piling new entries on top of
		// the previous response's.
		loader.Clear();
		parties.Clear();

		var data = service.responseObject.param;
		object obj;
		if (data.TryGetValue("parties", out obj) == true)
		{
			var json = obj as object[];
			foreach (var one in json)
			{
				var party = new CharacterProfileData.Party(one as IDictionary<string, object>);
				foreach (var chr in party.chars)
				{
					iconAsset.AddLoadMasterId(chr.mid);
				}
				parties.Add(party);
			}
		}

		if (data.TryGetValue("favorite", out obj) == true)
		{
			favoriteChara = new CharacterProfileData.Char(obj as IDictionary<string, object>);
			iconAsset.AddLoadMasterId(favoriteChara.mid);
			// The same bundle key is read back in OnLoadAsset to get the "L.png" illustration.
			loader.Add("char_illust/" + favoriteChara.mid);
		}

		if (data.TryGetValue("comment", out obj) == true)
		{
			commentLabel.text = obj.ToString();
		}
		// Also covers a missing "comment" key on first load; on a reload the label keeps its
		// earlier text if the key is absent.
		if (string.IsNullOrEmpty(commentLabel.text) == true)
		{
			commentLabel.text = Localization.Get("CHR_PROFILE_COMMENT");
		}

		// Reset first so a date from an earlier response is not left when "cmtupdated" is missing
		// or null.
		commentUpdateLabel.text = string.Empty;
		if (data.TryGetValue("cmtupdated", out obj) == true && obj != null)
		{
			commentUpdateLabel.text = obj.ToString() + " " + Localization.Get("CMN_UPDATE");
		}

		if (data.TryGetValue("uid", out obj) == true)
		{
			// A uid of 0 in the response marks the viewer's own profile: self panel on, other
			// panel off, and the achievements button shown.
			selfPanel.gameObject.SetActive((long.Parse(obj.ToString()) == 0L));
			otherPanel.gameObject.SetActive(!selfPanel.activeSelf);

			if (otherPanel.activeSelf)
			{
				adjustFooter.transform.localPosition = new Vector3(0.0f, -40.0f, 0.0f);
			}

			gpgsAchievementBtn.SetActive(selfPanel.gameObject.activeSelf);
		}
		// The table is repositioned after toggling children so the visible buttons close up.
		gpgsTable.Reposition();

		if (data.TryGetValue("uname", out obj) == true)
		{
			userName.text = obj.ToString();
		}

		if (data.TryGetValue("guild", out obj) == true)
		{
			guildName.text = obj.ToString();
		}

		if (data.TryGetValue("level", out obj) == true)
		{
			userLevel.text = obj.ToString();
		}

		// Both title ids default to 0 when absent; titleData is kept for the User record built
		// below.
		int title1 = 0;
		int title2 = 0;
		if (data.TryGetValue("title1", out obj) == true)
		{
			title1 = int.Parse( obj.ToString() );
		}
		if (data.TryGetValue("title2", out obj) == true)
		{
			title2 = int.Parse( obj.ToString() );
		}
		TitleData titleData = TitleData.GetTitle( title1, title2 );
		userTitle.Init( title1, title2 );

		if (data.TryGetValue("trophy", out obj) == true)
		{
			object[] trophy = obj as object[];
			if( trophy != null )
			{
				// Loops over the labels, not the array: labels past the array's length show 0, a
				// value that fails to parse shows 0, negatives become 0 and anything above 999
				// shows 999 (1500 shows the cross then 999).
				for( int i = 0; i < userTrophy.Count; i++ )
				{
					int t = 0;
					UILabel tLabel = userTrophy[i];

					if( i < trophy.Length )
					{
						int.TryParse( trophy[i].ToString(), out t );
					}

					if( t < 0 )
					{
						t = 0;
					}

					if (t > 999)
					{
						tLabel.text = Localization.Get("CMN_CROSS") + 999;
					}
					else
					{
						tLabel.text = Localization.Get("CMN_CROSS") + t;
			        }
				}
			}
		}

		long userExp = 0L;
		long maxExp = 0L;
		if (data.TryGetValue("exp", out obj) == true)
		{
			userExp = long.Parse(obj.ToString());
		}
		if (data.TryGetValue("expmax", out obj) == true)
		{
			maxExp = long.Parse( obj.ToString() );
		}

		// With exp 300 and expmax 1000 the slider is 0.3 and the label formats 700; an expmax of 0
		// or exp above expmax shows a full bar and the max-rank text.
		if ((maxExp > 0L) && (userExp <= maxExp))
		{
			levelSlider.value = Mathf.Clamp01((float)userExp / (float)maxExp);
			nextLevel.text = Localization.Format("CHR_PROFILE_NEXT_RANK_FORMAT", maxExp - userExp);
		}
		else
		{
			levelSlider.value = 1.0f;
			nextLevel.text = Localization.Get("CHR_PROFILE_MAX_RANK");
        }

		if (data.TryGetValue("mainpid", out obj) == true)
		{
			mainpid = int.Parse(obj.ToString());
		}

		if( data.TryGetValue("guildinfo", out obj) == true )
		{
			guildInfo = new CharacterProfileData.Guild(obj as IDictionary<string, object>);
		}

		// Control types 1 to 4 relabel the guild button; any other value, including the default 0,
		// hides it.
		switch (guildInfo.ctrlType)
		{
			case 1:
				guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_GUILD_INVITE");
				break;
			case 2:
				guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_GUILD_APPROVAL");
				break;
			case 3:
				guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_GUILD_DROP");
				break;
			case 4:
				guildBtn.GetComponentInChildren<UILabel>().text = Localization.Get("GLD_CANCEL_INVITE");
			break;
			default:
				guildBtn.gameObject.SetActive(false);
				break;
		}


		// userLevel.text must hold an integer here, either from "level" or from an earlier load,
		// or int.Parse throws.
		userInfo = new User(userID, userName.text, int.Parse(userLevel.text), titleData);

		if (data.TryGetValue("g_member", out obj) == true)
		{
			// Only the value 1 counts as the same guild; changeFriendBtn uses it to show the
			// message button.
			is_same_guild_member = int.Parse(obj.ToString()) == 1 ? true : false;
		}

		if (data.TryGetValue("f_type", out obj) == true)
		{
			friend_type = int.Parse(obj.ToString());
		}

		if (data.TryGetValue("f_status", out obj) == true)
		{
			friend_status = int.Parse(obj.ToString());
		}

		// Called after g_member, f_type and f_status are parsed, since the button state depends on
		// all three.
		changeFriendBtn();

		if (data.TryGetValue("stage", out obj) == true)
		{
			stagePanel.SetActive(true);
			int stage = int.Parse(obj.ToString());
			// Sprite and label both come from RateBattle.RankItem for the same stage value.
			stageSprite.spriteName = RateBattle.RankItem.GetStageSpriteName(stage);
			stageLabel.text = RateBattle.RankItem.GetStage(stage);
		}
		else
		{
			stagePanel.SetActive(false);
		}
		// Repositioned after the stage panel's visibility changes.
		trophyGrid.Reposition();

		if (data.TryGetValue("bg_stage", out obj) == true)
		{
			barObject.SetActive(false);
			int stage = int.Parse(obj.ToString());
			// Diamond, master and legend get their own window background with the bar hidden; any
			// other value, or no "bg_stage", uses the common background with the bar shown.
			switch ((Definition.RateBattleStage)stage)
			{
				case Definition.RateBattleStage.DIAMOND:
					bgSprite.spriteName = "rate_window_diamond";
					break;

				case Definition.RateBattleStage.MASTER:
					bgSprite.spriteName = "rate_window_master";
					break;

				case Definition.RateBattleStage.LEGEND:
					bgSprite.spriteName = "rate_window_legend";
					break;

				default:
					bgSprite.spriteName = "common_pop_bg";
					barObject.SetActive(true);
					break;
			}

		}
		else
		{
			bgSprite.spriteName = "common_pop_bg";
			barObject.SetActive(true);
		}

        // 取得開始
        loader.Load(true);
	}

	/// <summary>
	/// Friend types 1 and 2 show the heart and the release label; otherwise the request label gets
	/// the CMN_WHILE suffix when friend_status is 1. The message button shows for same-guild
	/// members or any positive friend type.
	/// </summary>
	void changeFriendBtn() {
		switch (friend_type)
		{
		case 1:
			heartSprite.gameObject.SetActive(true);
			friendBtnLabel.text = Localization.Get("FRND_RELEASE");
			break;
		case 2:
			heartSprite.gameObject.SetActive(true);
			friendBtnLabel.text = Localization.Get("FRND_RELEASE");
			break;
		default:
			heartSprite.gameObject.SetActive(false);
			friendBtnLabel.text = Localization.Get("FRND_REQUEST") + ((friend_status == 1) ? Localization.Get("CMN_WHILE") : string.Empty);
			break;
		}
		messageBtn.SetActive(is_same_guild_member || friend_type > 0);
	}

	public void OnLoadAsset()
	{
		// Hides the connect indicator shown by RequestProfileData.
		MonoSingleton<SceneManager>.instance.HideLoading(0.0f);
		mainPanel.gameObject.SetActive(true);

		if (favoriteChara != null)
		{
			favIcon.Init(favoriteChara, iconAsset);
			favIcon.onClickCallback = OnClickIcon;
			favTexture.mainTexture = loader.LoadObject("char_illust/" + favoriteChara.mid, "L.png") as Texture2D;
		}

		// パーティのchars -> characters
		if (parties.Count > 0)
		{
			// mainpid is one-based, so mainpid 2 reads parties[1]; 0 or a missing value falls back
			// to the first party.
			int pIndex = mainpid - 1;
			if (pIndex < 0)
			{
				pIndex = 0;
			}
			CharacterProfileData.Party party = parties[pIndex];
			for (int i = 0; i < characters.Count; i++)
			{
				CharacterIconBase icon = characters[i];
				// Icons beyond the party's size are not changed here.
				if (i < party.chars.Count)
				{
					icon.gameObject.SetActive(true);
					icon.Init(party.chars[i], iconAsset);
					icon.onClickCallback = OnClickIcon;
				}
			}

			// Power shown is that of the displayed party only.
			totalPower.text = party.bpt.ToString();			
		}
	}

	void OnClickIcon(CharacterIconBase icon)
	{
		// Icons with no cid ignore clicks; the detail scene gets mid, cid and the viewed user's
		// uid.
		if( string.IsNullOrEmpty( icon.data.cid ) == false )
		{
			CharacterDetailData.BootParam param = new CharacterDetailData.BootParam();
			param.mid = icon.data.mid;
			param.cid = icon.data.cid;
			param.uid = userID;

			MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, param);
		}
	}

	public void OnPressTitleEdit()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterTitle);
	}

	public void OnTitleChange(object obj)
	{
		// Only the "update" result reloads; other results leave the screen as it is.
		if ( obj != null && obj.ToString() == "update" )
		{
			RequestProfileData();
		}
	}

	public void OnPressNameEdit()
	{
		nameEditPopup.Show(this, OnNameEditFinished, userName.text);
	}

	void OnNameEditFinished(object obj)
	{
		// Only an "ok" result from the name popup reloads the profile.
		if (obj.ToString() == "ok")
		{
			RequestProfileData();
		}
	}

	public void OnPressMessage()
	{
	}

	public void OnPressTextEdit()
	{
		commentEditPopup.Show(this, OnCommentEditFinished, commentLabel.text);
	}

	public void OnPressFavoriteBattle()
	{
		SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
		// The popup id is cast to SceneId so SceneManager.AddScene accepts it.
		int popupId = (int)PopupSceneId.FavoriteBattle;
		PopupFavoriteBattle.BootParam param = new PopupFavoriteBattle.BootParam();
		param.userID = userID;

		sceneManager.AddScene((SceneId)popupId, param);
	}

	public void OnCharacterSelected(object obj)
	{
		// CharacterSelect sends an empty string on cancel, which skips the request entirely.
		string id = obj as string;

		if( string.IsNullOrEmpty( id ) == false )
		{
			var service = new ProtocolService.DefaultService();
			service.url = "home/profile/favorite/";
			service.onRecieveResponse += this.OnReceiveProfileFavorite;

			service.request.param.Add("cid", id);

			service.isLoading = false;
			ProtocolManager.Request(service);

			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	public void OnReceiveProfileFavorite(ProtocolService.ProtocolServiceBase service)
	{
		// The indicator is hidden here and shown again by RequestProfileData during the reload.
		MonoSingleton<SceneManager>.instance.HideLoading();

		RequestProfileData();
	}

	void OnCommentEditFinished(object obj)
	{
		if (obj.ToString() == "ok")
		{
			RequestProfileData();
		}
	}

	void OnFavoriteBattleFinished(object obj)
	{
	}

	public void OnPressCharaChange()
	{
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterSelect);
	}

	public void OnPressGuild()
	{
		// The popup receives the current guild, user, favorite and friend type from the last
		// response.
		guildConfirmPopup.Show(this, OnGuildFinished, iconAsset, guildInfo, userInfo, favoriteChara, friend_type);
	}

	public void OnGuildFinished(object obj)
	{
		// Only "OkBtn" reloads.
		if (obj != null && obj.ToString() == "OkBtn")
		{
			RequestProfileData();
		}
	}

	public void OnPressFriend()
	{
		var service = new ProtocolService.DefaultService();
		service.request.param.Add("friendid", userID);
		// When already friends this only opens the remove confirmation; the request object stays
		// unsent, and OnConfirmRemove sends the removal.
		if (friend_type != 0)
		{
			removeConfirmPopup.SetActive(true);
		}
		else
		{
			// Status 0 applies, 1 withdraws a pending application, 2 accepts an application from
			// the other user.
			switch (friend_status)
			{
				case 0:
					service.url = "friend/appreq/";
					break;
				case 1:
					service.url = "friend/appreqremove/";
					break;
				case 2:
					service.url = "friend/appok/";
					break;
			}
			service.onRecieveResponse += response =>
				{
					var data = response.responseObject.param;
					int status = 0;
					object obj;
					if (data.TryGetValue("status", out obj) == true)
					{
						status = int.Parse(obj.ToString());
					}
					// Switches on friend_status as it was when the request was sent, since the
					// field is only changed inside this callback.
					switch (friend_status)
					{
						case 0:
							switch(status)
							{
								case 0://成功
									Alert.cautionDesc = Localization.Format("FRND_APPLY_FORMAT", userInfo.userName, System.Environment.NewLine);
									// Marks the application pending, so the button shows the
									// CMN_WHILE suffix.
									friend_status = 1;
									break;
								case 1:
									Alert.cautionDesc = Localization.Get("FRND_REGISTER_ALREADY");
									break;
								case 2:
									Alert.cautionDesc = Localization.Get("FRND_MAX_MYSELF");
									break;
								case 3:
									Alert.cautionDesc = Localization.Get("FRND_MAX_OTHER");
									break;
								case 4:
									Alert.cautionDesc = Localization.Get("FRND_APPLY_PERIOD");
									break;
								default:
									Alert.cautionDesc = Localization.Get("FRND_APPLY_ERROR");
									break;
							}
							break;
						case 1:
							Alert.cautionDesc = Localization.Get("FRND_CANCELED_APPLY");
							this.friend_type = 0;
							this.friend_status = 0;
							break;
						case 2:
							Alert.cautionDesc = Localization.Get("FRND_APPLIED_EACH_OTHER");
							this.friend_type = 1;
							this.friend_status = 0;
							break;
					}
					// Shows the alert with the message set above, then redraws the friend button
					// from the updated fields.
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
					changeFriendBtn();
				};
			ProtocolManager.Request(service);
		}
	}

	public void OnConfirmRemove()
	{
		var service = new ProtocolService.DefaultService();
		service.url = "friend/remove/";
		service.request.param.Add("friendid", userID);
		// The callback does not read the response; any reply is treated as a completed removal.
		service.onRecieveResponse += response =>
			{
				Alert.cautionDesc = Localization.Get("FRND_CANCELED_REGISTER");
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
				HideRemoveConfirmPopup();
				// After removal the two are no longer friends: the button asks to apply again.
				this.friend_type = 0;
				this.friend_status = 0;
				changeFriendBtn();
			};
		ProtocolManager.Request(service);
	}

	public void HideRemoveConfirmPopup()
	{
		removeConfirmPopup.SetActive(false);
	}

	public void OnClose()
	{
		// Only the own profile broadcasts its favorite character to other scenes when closing.
		if (userID == MonoSingleton<DataManager>.instance.playerData.uid)
		{
			MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseCharacterProfile", favoriteChara);
		}
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterProfile);
	}

	/// <summary>
	/// detail must be non-null. The break only leaves the inner loop, so the first match in each
	/// party is updated and c ends as the last match; only the first matching party icon is
	/// reinitialised.
	/// </summary>
	public void OnChangeCharacterRarity(object obj)
	{
		CharacterDetailData.Detail detail = obj as CharacterDetailData.Detail;

		if (favoriteChara != null && favoriteChara.cid == detail.cid)
		{
			favoriteChara.rare = detail.rare;
			favIcon.Init(favoriteChara, iconAsset);	
		}

		CharacterProfileData.Char c = null;
		foreach (CharacterProfileData.Party party in parties)
		{
			foreach (CharacterProfileData.Char chr in party.chars)
			{
				if (chr.cid == detail.cid)
				{
					chr.rare = detail.rare;
					c = chr;
					break;
				}
			}
		}

		if (c != null)
		{
			foreach (CharacterIconBase icon in characters)
			{
				if (icon.data == null)
				{
					continue;
				}

				if (c.cid == icon.data.cid)
				{
					icon.Init(c, iconAsset);
					break;
				}
			}
		}
	}
	/// <summary>
	/// When not yet signed in, Play Games is configured and activated as the Social platform, then
	/// achievements open only after a successful sign-in.
	/// </summary>
	public void ShowGoogleAchievement()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
			return;
		}

		var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();

		Social.localUser.Authenticate ((bool success) => {

			Debug.Log("login: " + success);

			if (success)
			{
				Social.ShowAchievementsUI();
			}
		});
	}

	public void OnClickMessageRoom()
	{		
		// The profile scene is removed first; userID must parse as a long for the message room.
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.CharacterProfile);
		SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
		int popupId = (int)PopupSceneId.MessageRoom;
		MessageRoomData.MessageRoomBootParam param = new MessageRoomData.MessageRoomBootParam();
		param.uid = long.Parse(userID);
		
		sceneManager.AddScene((SceneId)popupId, param);
	}
}
