/// <summary>Scene RankingCommon (SceneId.RankingCommon) holds the common ranking.</summary>
public class RankingCommon : Ranking.CommonRanking
{
}
