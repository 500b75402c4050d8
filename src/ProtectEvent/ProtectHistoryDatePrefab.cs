using System;
using UnityEngine;

namespace ProtectEvent
{
	/// <summary>One day's row of the protect history (also the wave view's header): date, result mark, remaining HP; its detail button opens that day's waves.</summary>
	public class ProtectHistoryDatePrefab : MonoBehaviour
	{
		[SerializeField]
		private UILabel dateLabel;
		[SerializeField]
		private UILabel hpLabel;
		[SerializeField]
		private GameObject successMark;
		[SerializeField]
		private GameObject failureMark;
		[SerializeField]
		private GameObject undecidedMark;

		private ProtectHistory.DateResultData data;
		private Action<ProtectHistory.DateResultData> onDetail;

		internal void Init(ProtectHistory.DateResultData data, Action<ProtectHistory.DateResultData> onDetail)
		{
			this.data = data;
			this.onDetail = onDetail;
			dateLabel.text = data.dateText;
			hpLabel.text = string.Format("{0}/{1}", data.finishedHp, data.maxHp);
			ProtectHistoryWavePrefab.ShowResult(data.result, successMark, failureMark, undecidedMark);
		}

		public void OnTapDetailButton()
		{
			if (onDetail != null) onDetail(data);
		}
	}
}
