/*
 * Opens a help web page for one help topic when the button is tapped. The topic is the serialized
 * helpId, which can be set in the Inspector, through the helpID property or through SetId. Awake
 * connects OnTap to a LongTap component on the same object if there is one. OnTap sends the topic
 * as the URL ID of a HELP-type boot parameter and adds the CommonWebView scene through the
 * SceneManager singleton. Nothing happens while the ID is NONE or isDisabled is set.
 */
using UnityEngine;
using Commons;

/// <summary>
/// ヘルプ画面を開くボタン
/// </summary>
public class HelpButton : MonoBehaviour
{
    /// <summary>
    /// Each value is cast to int and sent as the page URL ID, so changing a number changes which
    /// page opens.
    /// </summary>
    public enum HelpId : int
    {
		NONE					= 0,
		INDEX					= 1,			//ヘルプ一覧
		USER_TITLE				= 2,			//ユーザ称号
		DICTIONARY				= 3,			//図鑑
		FAITH					= 4,			//信仰ランク
		GUILD_IN					= 5,
		GUILD_OUT					= 6,
		MY_CHARACTER			= 7,
		PROFILE					= 8,
		RANKING					= 9,			//ランキング
		QUEST_IN					= 10,			//クエスト
		QUEST_OUT					= 11,			//クエスト
		QUEST_EVENT				= 12,			//クエストイベント
		QUEST_SPECIAL			= 13,			//異界の塔
		COLOSSEUM				= 14,			//コロシアム
		FREE_BATTLE				= 15,			//フリーバトル
		TOURNAMENT				= 16,			//闘技場
		CHARACTER				= 17,			//キャラ画面
		ACCESSORY				= 18,			//神剣画面
		COMP_STRONG				= 19,			//進化
		COMP_AWAKE				= 20,			//覚醒
		PARTY					= 21,			//パーティ
		BATTALION				= 22,			//大編成
		SHOP					= 23,			//納品
		GACHA					= 24,			//ガチャ
		RANKING_REWARD			= 25,			//各種ランキング報酬
		SHINOU					= 26,			//信仰覚醒
		INVITATION				= 27,			//招待
		CHANGERARITY			= 28,			//レアリティ変更
		BATTLE_REGULATION		= 29,			//戦闘規制
		SHOP_DARKNESS			= 30,			//闇納品
		LINKFIELD_RULE			= 31,			//リンクフィールドルール
		TREASUREDRAW			= 32,			//宝箱ガチャ
		QUEST_EVENT_S			= 33,
		/// <summary>
		/// COMP and AWAKENING are aliases that share 19 and 20 with COMP_STRONG and COMP_AWAKE, so
		/// once cast to int they open the same pages.
		/// </summary>
		COMP					= COMP_STRONG,	//合成
		AWAKENING				= COMP_AWAKE,	//覚醒
		ENQUETE_PRIVACY_POLICY	= 998,			//アンケートプライバシーポリシー
		REGULATION				= 999,			//利用規約
    }

	[SerializeField]
	HelpId helpId;


	public HelpId helpID
	{
		get{ return helpId; }
		set{ helpId = value; }
	}

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        LongTap LT = gameObject.GetComponent<LongTap>();
        // If there is no LongTap on this object, nothing is registered, and OnTap has to be called
        // some other way to open help.
        if (LT != null)
        {
            EventDelegate.Add(LT.onTap, OnTap);
        }
    }

    /// <summary>
    /// OnTap
    /// </summary>
    public void OnTap()
    {
        // ヘルプボタンが無効化されていないか
        if (helpId != HelpId.NONE && isDisabled == false)
        {
            // The constructor receives NONE and zeros, and type and urlid are overwritten right
            // after.
            CommonWebView.BootParam param = new CommonWebView.BootParam(
                CommonWebView.TYPE.NONE,
                0,
                0,
                null,
                null
                );
            param.type			= CommonWebView.TYPE.HELP;
            // For example, RANKING sends 9 and REGULATION sends 999.
            param.urlid			= (int)helpId;
            SceneManager sceneMgr = MonoSingleton<SceneManager>.instance;
            sceneMgr.AddScene(SceneId.CommonWebView, param);
        }
    }

    public void SetId(HelpId helpId)
    {
        this.helpId = helpId;
    }

	// ヘルプボタンが無効かどうか
	[HideInInspector] public bool isDisabled = false;

}
