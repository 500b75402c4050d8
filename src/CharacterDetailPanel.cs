/*
 * Base for the recommended-skill panels. Data access and messages are forwarded to the owning
 * CharacterDetailRecommend, so a panel works only after Show has set that parent.
 */
using CharacterDetailData;
using UnityEngine;

public class CharacterDetailPanel : MonoBehaviour
{
	public enum PANEL
	{
		TOP,
		LEARN,
		QUEST
	}

	[SerializeField]
	public PANEL panel;

	protected CharacterDetailRecommend parent;

	protected Detail detailData
	{
		get
		{
			return parent.detailData;
		}
	}

	protected CharacterIconAsset charAsset
	{
		get
		{
			return parent.charAsset;
		}
	}

	protected RecommendSkill recommendInfo
	{
		get
		{
			return parent.recommendInfo;
		}
		set
		{
			// Writes go to the parent, so the value set by one panel is what the next panel reads.
			parent.recommendInfo = value;
		}
	}

	public virtual void Show(CharacterDetailRecommend parent)
	{
		// The parent is stored before OnActive runs, because subclasses read detailData and
		// charAsset through it.
		this.parent = parent;
		base.gameObject.SetActive(true);
		OnActive();
	}

	public virtual void OnActive()
	{
	}

	public virtual void Hide()
	{
		base.gameObject.SetActive(false);
	}

	protected void ShowMessage(string msg)
	{
		parent.ShowMessage(msg);
	}
}
