using UnityEngine;

/// <summary>
/// The prompt that offers to clear the asset cache when the server turns the extended cache on:
/// a yes/no question, then a progress view while the cache is cleaned. status holds the answer.
/// </summary>
public class CacheConfirm : MonoBehaviour
{
	public enum MODE
	{
		FORCEUPDATE,
		PROGRESS,
	}

	public enum STATUS
	{
		NONE,
		YES,
		NO,
	}

	[SerializeField] private GameObject confirmView;
	[SerializeField] private GameObject progressView;

	public STATUS status = STATUS.NONE;

	public void Show(MODE mode)
	{
		gameObject.SetActive(true);
		if (mode == MODE.FORCEUPDATE) status = STATUS.NONE;
		if (confirmView != null) confirmView.SetActive(mode == MODE.FORCEUPDATE);
		if (progressView != null) progressView.SetActive(mode == MODE.PROGRESS);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickYes()
	{
		status = STATUS.YES;
	}

	public void OnClickNo()
	{
		status = STATUS.NO;
	}
}
