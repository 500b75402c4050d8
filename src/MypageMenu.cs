/*
 * A popup menu that fades in at a given position through Show and fades out on click. It
 * deactivates itself in OnAnimationEnd, but only after the fade-out.
 */
using UnityEngine;

public class MypageMenu : MonoBehaviour
{
	public UISprite menu;

	public UISprite button;

	public TweenAlpha alpha;

	private bool show = false;

	public void Show(Vector3 pos)
	{
		base.gameObject.SetActive(true);
		this.menu.transform.localPosition = pos;
		Vector3 localPosition = this.button.transform.localPosition;
		// Near the left edge the button shifts right by a third of its width, and near the right
		// edge it shifts left; for example, x -150 with width 90 puts it at 30.
		if (pos.x < -100f)
		{
			this.button.transform.localPosition = new Vector3((float)(this.button.width / 3), localPosition.y, localPosition.z);
		}
		else if (pos.x > 100f)
		{
			this.button.transform.localPosition = new Vector3((float)(-(float)(this.button.width / 3)), localPosition.y, localPosition.z);
		}
		else
		{
			this.button.transform.localPosition = new Vector3(0f, localPosition.y, localPosition.z);
		}
		this.alpha.from = 0f;
		this.alpha.to = 1f;
		this.alpha.ResetToBeginning();
		this.alpha.PlayForward();
	}

	public void OnAnimationEnd()
	{
		if (this.alpha.to == 0f)
		{
			base.gameObject.SetActive(false);
		}
	}

	public void OnClick()
	{
		this.alpha.from = 1f;
		this.alpha.to = 0f;
		this.alpha.ResetToBeginning();
		this.alpha.PlayForward();
	}
}
