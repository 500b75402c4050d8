/*
 * Copies the master's iltr, words and info text into the illustrator, comment and profile labels,
 * or clears all three when the record has no master.
 */
using UnityEngine;

public class AcceDetailViewProf : MonoBehaviour {

	public UILabel illustrator;

	public UILabel comment;

	public UILabel profile;

	public void Init(AssetBundleLoader loader, AcceDetailData.Detail data)
	{
		if (data.master != null)
		{
			this.illustrator.text = data.master.iltr;
			this.comment.text = data.master.words;
			this.profile.text = data.master.info;
		}
		else
		{
			this.illustrator.text = string.Empty;
			this.comment.text = string.Empty;
			this.profile.text = string.Empty;
		}
	}

}
