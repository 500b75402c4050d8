/*
 * Fills a panel with a character icon and a level such as "Lv.5/" plus a max of 10, then fades it
 * in from the tween's start each time Show runs. OnClickDone tells any listener set in onDone.
 */
using UnityEngine;

public class CompositionAwake : MonoBehaviour
{
	public CompositionAwake.OnDoneCallback onDone;

	[SerializeField]
	private TweenAlpha tweenAlpha;

	[SerializeField]
	private CharacterIconBase charIcon;

	[SerializeField]
	private UILabel lv;

	[SerializeField]
	private UILabel maxlv;

	public void Show(CompositionAwake.Data data)
	{
		this.charIcon.Init(data.iconData, data.iconAsset, null);
		this.lv.text = string.Format("Lv.{0}/", data.level.ToString());
		this.maxlv.text = data.levelMax.ToString();
		base.gameObject.SetActive(true);
		// The tween is reset before playing, so repeated Show calls restart the fade.
		this.tweenAlpha.ResetToBeginning();
		this.tweenAlpha.PlayForward();
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public void OnClickDone()
	{
		// If no callback is assigned, the click does nothing.
		if (this.onDone != null)
		{
			this.onDone();
		}
	}

	public class Data
	{
		public CharacterIconBase.Data iconData;
		public int level;
		public int levelMax;
		public CharacterIconAsset iconAsset;
	}

	public delegate void OnDoneCallback();
}
