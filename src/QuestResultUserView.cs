/*
 * Runs the user half of the quest result screen: it queues icon, rank-up and sound assets, fills
 * the rank bar and per-character experience items from the clear data, then plays them in order.
 * AddAssets must run before OnLoadAssets, and both before Show, because they share clearData,
 * userData and the loaded sound clip. The rank bar moves one segment per level:
 * StartRankExpProgress sets up each segment and OnRankExpProgressFinished chains the next until
 * none is left. OnRankExpProgressEnd then opens the rank-up popup if the level rose, and hands
 * over to the character items. The onSkip delegate holds whichever phase a tap should skip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// クエスト結果画面UI.ユーザー部分



//--------------------------------------------------------------
//  class定義 

/*<!-- class QuestResultUserView -->*/
///<summary>
///クエスト結果画面UI.ユーザー部分 
///</summary>
public class QuestResultUserView : MonoBehaviour
{

  //--------------------------------------------------------------
  //  変数宣言 

  /*<var inspector>*/
  [SerializeField]
  private UserRankup rankupPopup;
  [SerializeField]
  private List<QuestResultExpItem> expItems = new List<QuestResultExpItem>();
  [SerializeField]
  private GameObject supportData;
  [SerializeField]
  private GameObject NoSupportLabel;
  /*<var delegate>*/

  public OnFinishedCallback onFinished;

  /*<enum struct class>*/

  [System.Serializable]
  public class RewardInfo
  {
    public UILabel exp; // ゲットしたユーザー経験値.
    public UILabel rank; // ユーザーのランク.
    public TweenProgressValue slider; // ユーザーランク経験値バー.
    public UILabel rankexp; // 次のランクまでの経験値テキスト.
    public GameObject container;

    /// <summary>
    /// Experience gained this quest, shown as "+N" by StartRankExpProgress and left empty when zero
    /// or less.
    /// </summary>
    [HideInInspector]
    public int getExp;
    /// <summary>
    /// Level the bar has reached so far; starts at prev_level and goes up by one for each
    /// level-crossing segment.
    /// </summary>
    [HideInInspector]
    public int cur_level;
    [HideInInspector]
    public int prev_level;
    [HideInInspector]
    public long prev_exp;
    [HideInInspector]
    public long prev_exp_max;
    [HideInInspector]
    public int next_level;
    [HideInInspector]
    public long next_exp;
    [HideInInspector]
    public long next_exp_max;
    /// <summary>
    /// Set once the last partial segment has been set up, after which StartRankExpProgress returns
    /// false.
    /// </summary>
    [HideInInspector]
    public bool fin;
    /// <summary>
    /// Set by a level-crossing segment, so that the next StartRankExpProgress call spawns a "Lv
    /// UP!!" label as that segment ends.
    /// </summary>
    [HideInInspector]
    public bool popup;

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init( QuestData.UserResultInfo info )
    {
      rank.text = info.prev_level.ToString();
      getExp = info.exp;
      cur_level = info.prev_level;
      prev_level = info.prev_level;
      prev_exp = info.prev_exp;
      prev_exp_max = info.prev_exp_max;
      next_level = info.next_level;
      next_exp = info.next_exp;
      next_exp_max = info.next_exp_max;
      // The bar starts at the old fill ratio; for example prev_exp 30 of 120 gives 0.25.
      slider.value = Mathf.Clamp01( (float)info.prev_exp / (float)info.prev_exp_max );
      fin = false;
      popup = false;
      // The remaining-experience text stays hidden until the bar finishes or is skipped.
      rankexp.gameObject.SetActive( false );
    }
  }


  public RewardInfo rewardInfo;

  //--------------------------------------------------------------
  //  関数定義 

  /// <summary>
  /// ランクアップ終了.
  /// </summary>
  public bool isFinishedRankup { get; private set; }

  /// <summary>
  /// Assets 0.Create.
  /// </summary>
  public void AddAssets( QuestData.Loaders loaders
                       , QuestData.PlayClear clearData )
  {
    // Kept for Show, the skip handlers and the friend request, which all read it later.
    this.clearData = clearData;

    isFinishedRankup = false;

    // Req -> キャラアイコン
    if( clearData.party != null )
    {
      foreach( var ch in clearData.party.chars )
      {
        // A master id of 0 marks an empty party slot, so no icon is requested for it.
        if( ch.mid == 0 ) continue;

        loaders.iconAsset.AddLoadMasterId( ch.mid );
      } // (end) foreach.
    } // (end) if.
    
    //---------.

    // Req -> サポート.
    if( clearData.support != null
    &&  clearData.support.mid != 0 )
    {
      loaders.iconAsset.AddLoadMasterId( clearData.support.mid );
    }

    //---------.

    // Req -> ランクアップ.
    var info = clearData.userInfo;
    // The before and after rank values are built once, so the same object can go to both
    // rankupPopup.AddAssets and rankupPopup.OnLoadAssets.
    userData = new UserRankup.Data()
    {
      prev = new UserRankup.Data.RankInfo()
      {
        charMax = info.before_charamax,
        friendMax = info.before_friendmax,
        level = info.prev_level,
        questPt = info.before_qptmax,
      },
      aftr = new UserRankup.Data.RankInfo()
      {
        charMax = info.after_charamax,
        friendMax = info.after_friendmax,
        level = info.next_level,
        questPt = info.after_qptmax,
      },

      nextExp = info.next_exp
    };

    rankupPopup.AddAssets( loaders.loader, userData );

    // Queued here and loaded as progressSEClip in OnLoadAssets.
    loaders.loader.Add( "se/103" );
  }

  //---------.

  UserRankup.Data userData;

  /// <summary>
  /// Assets 1.Load.
  /// </summary>
  public void OnLoadAssets( QuestData.Loaders loaders
                          , QuestData.PlayClear clearData )
  {
    // A null support decides the friend data passed to each item, which panel shows, and whether
    // the friend request button appears.
    bool isSupportEmpty = clearData.support == null;

    //---------.

    // -> ユーザー情報.
    rewardInfo.Init( clearData.userInfo );

    // -> キャラ情報.
    var datas = clearData.cardInfo.Zip( clearData.cardInfoFriend, ( card, friend ) =>
    {
      // Zip pairs card and friend entries by index and stops at the shorter list.
      return new
      {
        card   = card,
        friend = friend,
      };
    } );

    if( clearData.party != null )
    {
      // A three-way zip of items, card pairs and party characters; the loop runs only as many
      // times as the shortest of the three.
      foreach( var merge in expItems.Zip( datas, ( exp, info ) =>
      {
        return new
        {
          exp  = exp,
          info = info,
        };
      } ).Zip( clearData.party.chars, ( merge, ch ) =>
      {
        return new
        {
          merge = merge,
          ch  = ch,
        };
      } ) )
      {
        // Empty slots are skipped, so their items are not initialized.
        if( merge.ch.mid == 0 ) continue;

        merge.ch.disable = false;

        merge.merge.exp.Init( merge.merge.info.card
                            , isSupportEmpty ? 
                              null : 
                              merge.merge.info.friend
                            , ( merge.ch.mid == 0 ) ? 
                              0 : 
                              clearData.cardGetExp );

        merge.merge.exp.icon.Init( merge.ch
                                 , loaders.iconAsset
                                 , null );
      } // (end) foreach.
    }
    else
    {
      // With no party, items get only card data and no icon is set up.
      foreach( var merge in expItems.Zip( datas, ( exp, info ) =>
      {
        return new
        {
          exp  = exp,
          info = info,
        };
      } ) )
      {
        merge.exp.Init( merge.info.card
                      , isSupportEmpty ? 
                        null : 
                        merge.info.friend
                      , clearData.cardGetExp );
      }
    }//(end) if.

    //---------.

    // -> サポート.
    if( !isSupportEmpty )
    {
      supportUser.Init( loaders.iconAsset, clearData.support );
    }

    // Exactly one of the support panel and the no-support label is shown.
    supportData.gameObject.SetActive( !isSupportEmpty );
    NoSupportLabel.gameObject.SetActive( isSupportEmpty );

    if( MonoSingleton<ProtocolManager>.instance.isTutorial )
    {
      friendRequestButton.SetActive( false );
    }
    else
    {
      // The button shows only when a support exists and its friend value is 0; the null check
      // comes first, so support is never read when it is null.
      friendRequestButton.SetActive( !isSupportEmpty && ( clearData.support.friend == 0 ) );
    }
    // Zero or negative friend points leave the label empty.
    friendPlus.text = ( clearData.friendPlus <= 0 ) ?
                     string.Empty :
                     Localization.Format( "QST_RESULT_FRIEND_UP_FORMAT", clearData.friendPlus );

    rankupPopup.OnLoadAssets( loaders.loader, userData );

    // Loads the clip queued under "se/103" in AddAssets.
    progressSEClip = loaders.loader.LoadObject( "se/103", "103" ) as AudioClip;
  }

  /// <summary>
  /// Show.
  /// </summary>
  public void Show()
  {
    gameObject.SetActive( true );

    // Enables tap-to-skip and points it at the user-info phase.
    NGUITools.SetActive( skipMask, true );
    onSkip = OnUserInfoSKip;

    // When no user experience was gained, the bar jumps straight to its final state.
    if( clearData.userInfo.exp == 0 ) OnUserInfoSKip();
  }

  /// <summary>
  /// Hide.
  /// </summary>
  public void Hide()
  {
    gameObject.SetActive( false );
  }

  /// <summary>
  /// ランクアップポップアップ終了
  /// </summary>
  public void OnFinishedRankup()
  {
    rankupPopup.Hide();
    OnCharExpProgressStart();
  }


  public void OnFinishedStamp()
  {
    OnCharExpProgressStart();
  }


  /// <summary>
  /// ユーザー情報 - SKIP(タップなどによるSKIP).
  /// </summary>
  public void OnUserInfoSKip()
  {
    MonoSingleton<SoundManager>.instance.StopSE();
		// The bar jumps to its final fill; for example next_exp 45 of 150 gives 0.3.
		rewardInfo.slider.value = Mathf.Clamp01( (float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max );
    // Disabling the tween component keeps it from updating the value further.
    rewardInfo.slider.enabled = false;
    rewardInfo.rankexp.gameObject.SetActive( true );
    // Experience still needed for the next rank, clamped to 0..int.MaxValue; 150 - 45 gives "105".
    rewardInfo.rankexp.text = ((long)Mathf.Clamp( (float)(rewardInfo.next_exp_max - rewardInfo.next_exp), 0, (float)int.MaxValue )).ToString();
    rewardInfo.rank.text = rewardInfo.next_level.ToString();

    // Cleared so further taps do nothing until the character phase sets a new handler.
    onSkip = null;

    // Cancels the delayed call that OnRankExpProgressFinished may have scheduled, so the end step
    // runs only once.
    CancelInvoke( "OnRankExpProgressEnd" );
    OnRankExpProgressEnd();
  }

  /// <summary>
  /// キャラ情報 - SKIP(タップなどによるSKIP).
  /// </summary>
  public void OnCharInfoSKip()
  {
    NGUITools.SetActive( skipMask, false );

    foreach( var item in expItems )
    {
      item.Skip();
    }

    onSkip = null;

    // The mask is shown at once, as when every character item has finished.
    NGUITools.SetActive( mask, true );

    // 【報酬】キャラレベルMAXを通知.
    GPGSAchievement.CountPlus( GPGSAchievement.AchieveType.CARD_LV_MAX );
  }

  /// <summary>
  /// スキップ.
  /// </summary>
  public void OnSkip()
  {
    // onSkip is null between phases, so a tap then has no effect.
    if( onSkip != null )
      onSkip();
  }

  /// <summary>
  /// OK.
  /// </summary>
  public void OnClickDone()
  {
    if( onFinished != null )
      onFinished();
  }



  public GameObject prefabLvup;
  [SerializeField]
  private QuestSupportUser supportUser;
  public UILabel friendPlus;


  /// <summary>
  /// ランク経験値進行開始
  /// </summary>
  public bool StartRankExpProgress()
  {
    if( rewardInfo.fin )
    {
      return false;
    }
    // The previous segment crossed a level, so its label is spawned now.
    if( rewardInfo.popup )
    {
      CreatePopupLabel( rewardInfo.container.transform, 24 );
      rewardInfo.popup = false;
    }

    // from and to both stay 0 when no case below applies, which makes the method return false.
    rewardInfo.slider.from = 0.0f;
    rewardInfo.slider.to = 0.0f;
    rewardInfo.exp.text = ( rewardInfo.getExp <= 0 ) ? string.Empty : "+"+rewardInfo.getExp;

    if( rewardInfo.prev_level < rewardInfo.next_level )
    {
      // First segment: from the old fill up to full. From 0.25, the duration is Lerp(0.2, 1, 0.75)
      // = 0.8 seconds.
      if( rewardInfo.cur_level == rewardInfo.prev_level )
      {
        rewardInfo.cur_level++;
        rewardInfo.popup = true;
        rewardInfo.slider.from = Mathf.Clamp01( (float)rewardInfo.prev_exp / (float)rewardInfo.prev_exp_max );
        rewardInfo.slider.to = 1.0f;
        rewardInfo.slider.duration = Mathf.Lerp( 0.2f, 1.0f, Mathf.Clamp01( rewardInfo.slider.to - rewardInfo.slider.from ) );
      }
      else if( rewardInfo.cur_level < rewardInfo.next_level )
      {
        rewardInfo.cur_level++;
        rewardInfo.popup = true;
        rewardInfo.slider.from = 0.0f;
        rewardInfo.slider.to = 1.0f;
        rewardInfo.slider.duration = 1.0f;
      }
      else if( rewardInfo.next_exp_max > 0 && rewardInfo.next_exp < rewardInfo.next_exp_max )
      {
        rewardInfo.fin = true;
        rewardInfo.slider.from = 0.0f;
        rewardInfo.slider.to = Mathf.Clamp01( (float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max );
        rewardInfo.slider.duration = Mathf.Lerp( 0.2f, 1.0f, Mathf.Clamp01( rewardInfo.slider.to - rewardInfo.slider.from ) );
      }
    }
    else if( rewardInfo.next_exp_max > 0 && rewardInfo.next_exp < rewardInfo.next_exp_max )
    {
      rewardInfo.fin = true;
      rewardInfo.slider.from = Mathf.Clamp01( (float)rewardInfo.prev_exp / (float)rewardInfo.prev_exp_max );
      rewardInfo.slider.to = Mathf.Clamp01( (float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max );
      rewardInfo.slider.duration = Mathf.Lerp( 0.2f, 1.0f, Mathf.Clamp01( rewardInfo.slider.to - rewardInfo.slider.from ) );
    }

    // Equal ends mean there is nothing to animate: the bar is set directly and false is returned.
    if( rewardInfo.slider.from != rewardInfo.slider.to )
    {
      rewardInfo.slider.ResetToBeginning();
      rewardInfo.slider.PlayForward();

      // Played for each segment and stopped in OnRankExpProgressFinished.
      MonoSingleton<SoundManager>.instance.PlaySE( progressSEClip );

      return true;
    }
    else
    {
      rewardInfo.slider.value = rewardInfo.slider.from;
      return false;
    }
  }

  /// <summary>
  /// ランク経験値進行終了（ループ終了通知）
  /// </summary>
  public void OnRankExpProgressFinished()
  {
    MonoSingleton<SoundManager>.instance.StopSE();
    // When no segment is left, the final text is shown and the end step follows after 0.5 seconds.
    if( !StartRankExpProgress() )
    {
      rewardInfo.rankexp.gameObject.SetActive( true );
      rewardInfo.rankexp.text = ((long)Mathf.Clamp( (float)(rewardInfo.next_exp_max - rewardInfo.next_exp), 0, (float)int.MaxValue )).ToString();
      rewardInfo.rank.text = rewardInfo.next_level.ToString();
      Invoke( "OnRankExpProgressEnd", 0.5f );
    }
    else
    {
      // A new segment starting means the last one crossed a level. For prev 5 and next 7, the
      // label goes from 5 to 6, then 6 to 7, then is set to next_level.
      int v;
      if( int.TryParse( rewardInfo.rank.text, out v ) )
      {
        v++;
        rewardInfo.rank.text = v.ToString();
      }
    }
  }

  /// <summary>
  /// ランク経験値進行終了.
  /// </summary>
  public void OnRankExpProgressEnd()
  {
    // The popup plays only if the level rose; its finish callback continues to the character
    // phase.
    if( rewardInfo.next_level > rewardInfo.prev_level )
    {
      rankupPopup.onFinished = OnFinishedRankup;
      rankupPopup.Play();
    }
    else
    {
      OnCharExpProgressStart();
    }
  }

  /// <summary>
  /// キャラ経験値進行開始.
  /// </summary>
  public void OnCharExpProgressStart()
  {
    // From here on, friend requests are accepted.
    isFinishedRankup = true;

    onSkip = OnCharInfoSKip;

    foreach( var item in expItems )
    {
      item.onFinished = OnCharExpProgressFinished;
      item.StartProgress();
    }

    // With no user experience gained, the character animation is skipped at once.
    if( clearData.userInfo.exp == 0 )
      OnCharInfoSKip();
  }

  /// <summary>
  /// キャラクター経験値終了通知.
  /// </summary>
  public void OnCharExpProgressFinished()
  {
    // Each item reports once; the mask appears when the count reaches the number of items.
    charExpProgressCount++;
    if( charExpProgressCount == expItems.Count )
    {
      NGUITools.SetActive( mask, true );

      // 【報酬】キャラレベルMAXを通知.
      GPGSAchievement.CountPlus( GPGSAchievement.AchieveType.CARD_LV_MAX );
    }
  }

  /// <summary>
  /// ランクアップフキダシ生成.
  /// </summary>
  void CreatePopupLabel( Transform parent, int size = 24 )
  {
    // The label is parented with zeroed local position and unit scale, so it sits at the parent's
    // origin.
    GameObject go = Instantiate<GameObject>( prefabLvup );
    go.transform.parent = parent;
    go.transform.localPosition = Vector3.zero;
    go.transform.localScale = Vector3.one;

    PopupLabel pl = go.GetComponent<PopupLabel>();
    pl.delay = 0.0f;
    pl.label.text = "Lv UP!!";
    pl.label.fontSize = size;
    pl.gameObject.SetActive( true );
  }

  /// <summary>
  /// フレンド申請.
  /// </summary>
  public void OnTapFriendRequest()
  {
    // Taps are ignored until the character phase has begun or when there is no support user.
    if( !isFinishedRankup ) return;
    if( clearData.support == null ) return;

    ProtocolService.DefaultService request = new ProtocolService.DefaultService();
    request.request.param.Add( "friendid", clearData.support.uid );
    request.url = "friend/appreq/";
    request.onRecieveResponse += ( response ) =>
    {
      // responseからStatusをゲット ※status属性省略時は０を標準として扱う
      IDictionary<string, object> param = response.responseObject.param;
      // A response with no status field counts as 0.
      int status = 0;
      if( param.ContainsKey( "status" ) )
      {
        status = int.Parse( param["status"].ToString() );
      }

      // Status 0 to 3 each map to their own message; any other value shows the error text.
      switch( status )
      {
      case 0: Alert.cautionDesc = Localization.Format( "FRND_APPLY_FORMAT", clearData.support.name, System.Environment.NewLine ); break;
      case 1: Alert.cautionDesc = Localization.Get( "FRND_APPLY_ALREADY" ); break;
      case 2: Alert.cautionDesc = Localization.Get( "FRND_MAX_MYSELF" ); break;
      case 3: Alert.cautionDesc = Localization.Get( "FRND_MAX_OTHER" ); break;
      default: Alert.cautionDesc = Localization.Get( "FRND_APPLY_ERROR" ); break;
      }

      // Opens the alert scene, which shows the message set just above.
      MonoSingleton<SceneManager>.instance.AddScene( SceneId.Alert, null );
    };

    ProtocolManager.Request( request );
  }


  //--------------------------------------------------------------
  //  変数宣言.
  private QuestData.PlayClear clearData;
  public GameObject mask;
  public GameObject skipMask;
  [SerializeField]
  private GameObject friendRequestButton;
  /// <summary>
  /// Holds the handler for the phase a tap should skip, or null.
  /// </summary>
  private OnSkipCallback onSkip;
  private AudioClip progressSEClip;
  /// <summary>
  /// Counts character items that have reported they finished.
  /// </summary>
  private int charExpProgressCount = 0;

  //--------------------------------------------------------------
  //  delegate定義 
  public delegate void OnFinishedCallback();
  private delegate void OnSkipCallback();
}
