using UnityEngine;

/// <summary>
/// The tutorial phases and the opening movie's file name, apart from the tutorial scene (Tutorial.cs) so that
/// the protocol manager and the title can use them before the quest and story scenes build.
/// </summary>
public partial class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Order is load-bearing: NextPhase advances by incrementing, so each member must directly
	/// precede the phase that follows it. DONE is 0 and is set only once the server confirms
	/// completion.
	/// </summary>
	public enum PHASE
	{
		/// <summary>チュートリアル終了（ホームに移るところ）</summary>
		DONE,
		/// <summary>オープニングストーリー / ＰＶ後半</summary>
		OPENINGSTORY,
		/// <summary>動画１</summary>
		MOVIE,
		/// <summary>チュートリアルストーリー（１）</summary>
		TUTORIALSTORY1,
		/// <summary>パーティー編成画面</summary>
		PARTYEDIT,		
		/// <summary>クエスト画面（世界）</summary>
		QUESTWORLD,
		/// <summary>クエスト画面（エリア）</summary>
		QUESTAREA1,
		/// <summary>クエストバトル（エリア１−１）</summary>
		QUESTPLAY1,
		/// <summary>クエストボスバトル</summary>
		QUESTBOSS1,
		/// <summary>クエストリザルト（チュートリアル用）</summary>
		QUESTRESULT1,
		/// <summary>神化チュートリアルストーリー</summary>
		COMPOSITION_STORY,
		/// <summary>神化画面</summary>
		COMPOSITION,
		/// <summary>ニックネーム入力</summary>
		NICKNAME,
		/// <summary>チュートリアルラストストーリー</summary>
		TUTORIALLASTSTORY,
		/// <summary>終了フェーズ</summary>
		ENDPHASE,
	}

	// Movie
	public static readonly string openingMovieFileName = "opening.mp4";
}
