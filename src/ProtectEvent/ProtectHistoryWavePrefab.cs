using UnityEngine;

namespace ProtectEvent
{
	/// <summary>One wave's row of a day in the protect history: period, result mark, the score and the total with their names.</summary>
	public class ProtectHistoryWavePrefab : MonoBehaviour
	{
		[SerializeField]
		private UILabel periodLabel;
		[SerializeField]
		private UILabel scoreLabel;
		[SerializeField]
		private UILabel totalLabel;
		[SerializeField]
		private GameObject successMark;
		[SerializeField]
		private GameObject failureMark;
		[SerializeField]
		private GameObject undecidedMark;

		internal void Init(ProtectHistory.WaveResultData data)
		{
			periodLabel.text = data.periodText;
			scoreLabel.text = string.Format("{0} {1}", data.scoreName, data.score);
			totalLabel.text = string.Format("{0} {1}", data.totalName, data.total);
			ShowResult(data.result, successMark, failureMark, undecidedMark);
		}

		/// <summary>Shows the one mark of the result.</summary>
		internal static void ShowResult(ProtectHistory.RESULT result, GameObject success, GameObject failure, GameObject undecided)
		{
			success.SetActive(result == ProtectHistory.RESULT.SUCCESS);
			failure.SetActive(result == ProtectHistory.RESULT.FAILURE);
			undecided.SetActive(result == ProtectHistory.RESULT.UNDECIDED);
		}
	}
}
