/*
 * Fills the guild information panel from GuildHomeData: name, code, creation date, experience
 * totals and guild battle record. It then re-lays the record table so the changed labels line up.
 * OnClickReturn swaps back to the normal menu, and SetActiveGuildInfo only toggles visibility.
 */
using UnityEngine;

public class GuildHomeInfomation : MonoBehaviour {
	
	/* ■変数宣言 ------------------------------------------------------------------------------------ */
	[SerializeField]
	private GameObject normalMenu;	// 通常メニュー
	[SerializeField]
	private UILabel			guildName;		//ギルド名
	[SerializeField]
	private UILabel			guildID;		//ギルドID
	[SerializeField]
	private UILabel			guildCreated;	//ギルド開設日
	[SerializeField]
	private UILabel			guildTotalScore;	//ギルド累計ポイント
	[SerializeField]
	private UILabel			guildnextLvScore;	//ギルド次のランク
	[SerializeField]
	private UITable gvgRecordTable;		//ギルド成績レイアウト(この値を変更後 .Reposition()を押す)

	[SerializeField]
	private UILabel			guildGvGWinCount;	//ギルドGvG成績勝利回数
	[SerializeField]
	private UILabel			guildGvGLoseCount;	//ギルドGvG成績敗北回数
	[SerializeField]
	private UILabel			guildWinStreakNow;	//ギルドGvG成績現連勝
	[SerializeField]
	private UILabel			guildWinStreakRecord;	//ギルドGvG成績連勝記録
	[SerializeField]
	private UILabel			guildWinRate;	//ギルドGvG成績勝率

	/* ■メソッド テンプレ ------------------------------------------------------------------------------------ */

	/*
	更新処理
	 */
	public void SetActiveGuildInfo(bool actFlag) 
	{
		this.gameObject.SetActive(actFlag);
	}

	/*
	ギルド情報を表示
	*/
	public void Init(GuildData.GuildHomeData data)
	{
		//ギルドデータから表示体作成
		guildName.text	= data.guildName; // 名前
		guildID.text  = data.guildCode; // ID
		// In a custom format string the slash becomes the current culture's date separator, so the
		// shown date depends on culture.
		guildCreated.text = data.guildCreateDT.ToString("yyyy/MM/dd"); // 作成日時
		guildTotalScore.text = data.guildExp.ToString(); // ギルドポイント
		guildnextLvScore.text = data.guildExpToNeedNextLv.ToString();	//次のランクに必要なポイント数

		//ギルドGvG成績
		int guildWin = data.GetBattleDataWinCount();				//勝利回数
		int guildLose = data.GetBattleDataLoseCount();				//敗北回数
		int guildWinStreak = data.GetBattleDataWinStreak();			//現在の連勝数
		guildGvGWinCount.text = guildWin.ToString();
		guildGvGLoseCount.text = guildLose.ToString();
		
		//現連勝
		guildWinStreakNow.text = string.Format("{0}連勝中！", guildWinStreak);

		//連勝記録
		guildWinStreakRecord.text =	data.GetBattleDataWinStreakMax().ToString();
		
		
		//勝率は小数点第一位まで表示
		if (guildWin+ guildLose > 0)
		{
			// The rate keeps at most one decimal, and a whole number drops it. For example, 2 wins
			// and 1 loss show 66.7%, while 3 wins and 1 loss show 75%.
			guildWinRate.text =	string.Format("{0}%", ((float)guildWin / (guildWin + guildLose)* 100).ToString("0.#"));
		}else{
			//ギルド戦をプレイしていない場合0.0%を表示する
			guildWinRate.text = "0.0%";
		}

		//現連勝表示
		if(guildWinStreak > 1)
		{
			// The current-streak label is shown only for streaks of two or more.
			guildWinStreakNow.gameObject.SetActive(true);
		}else{
			guildWinStreakNow.gameObject.SetActive(false);
		}

		//ギルド成績レイアウト
		gvgRecordTable.Reposition();
	}

	/*
	戻るボタン
	 */
	public void OnClickReturn() 
	{
		// The normal menu is shown before this panel hides.
		normalMenu.SetActive(true);
		this.gameObject.SetActive(false);
	}

	/*
	オンイネーブル
	*/
	private void OnEnable()
	{
		// Every LongTap under the panel is reset to unit scale each time the panel is enabled.
		var labelList = GetComponentsInChildren<Commons.LongTap>();
		foreach(var label in labelList)
		{
			label.transform.localScale = Vector3.one;
		}
	}
} // end GuildHomeInfomation
