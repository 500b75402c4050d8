/*
 * Animates experience gain on a result screen in steps, first for one result and then, if it
 * gained anything, for a second result on its own bar. Init loads the first result into the shared
 * level and exp fields, StartProgress plays the first step, and each OnProgressFinished or
 * OnFriendProgressFinished call plays the next until UpdateProgress returns false. The second
 * result reuses the same fields after SetProgressInfo reloads them, and onFinished fires once the
 * last chain ends.
 */
using UnityEngine;

public class QuestResultExpItem : MonoBehaviour {
	public delegate void OnFinished();

	public CharacterIconBase icon;
	public GameObject param;
	public TweenProgressValue slider;
	public TweenProgressValue friendSlider;
	public UILabel getExpLabel;
	public UILabel nextExpLabel;
	public UILabel levelLabel;
	public UILabel friendLabel;
	public GameObject container;

	[HideInInspector]
	public int	cur_level;
	[HideInInspector]
	public int	prev_level;
	[HideInInspector]
	public int	prev_exp;
	[HideInInspector]
	public int	prev_exp_max;
	[HideInInspector]
	public int	next_level;
	[HideInInspector]
	public int	next_exp;
	[HideInInspector]
	public int	next_exp_max;
	[HideInInspector]
	public int	level_max;
	[HideInInspector]
	public bool	fin;
	[HideInInspector]
	public bool	popup;

	public GameObject	prefabLvup;

	public OnFinished	onFinished;

	private ColosseumData.CharResultInfo	info;
	private ColosseumData.CharResultInfo	friendInfo;

	private	int	cardGetExp;

	public void Init(ColosseumData.CharResultInfo info, ColosseumData.CharResultInfo friendInfo, int cardGetExp = 0) {
		SetProgressInfo(info, slider);
		param.SetActive(true);

		this.info = info;
		this.friendInfo = friendInfo;

		friendSlider.value = 0;
		NGUITools.SetActive(friendLabel.gameObject, false);

		nextExpLabel.gameObject.SetActive(false);

		levelLabel.text = info.prev_level.ToString();

		this.cardGetExp = cardGetExp;
	}

	private void SetProgressInfo(ColosseumData.CharResultInfo info, TweenProgressValue slider) {
		level_max = info.max_level;

		cur_level = info.prev_level;
		prev_level = info.prev_level;
		prev_exp = info.prev_exp;
		prev_exp_max = info.prev_exp_max;

		next_level = info.next_level;
		next_exp = info.next_exp;
		next_exp_max = info.next_exp_max;

		// A zero max makes the bar start empty instead of dividing by zero.
		slider.value = Mathf.Clamp01(prev_exp_max == 0 ? 0f : (float)prev_exp / (float)prev_exp_max);

		fin = false;
		popup = false;
	}

	private void CreatePopupLabel(Transform parent, int size = 24) {
		GameObject pop_object = Instantiate(prefabLvup);
		pop_object.transform.parent = parent;
		pop_object.transform.localPosition = Vector3.zero;
		pop_object.transform.localScale = Vector3.one;

		PopupLabel pop = pop_object.GetComponent<PopupLabel>();
		pop.delay = 0.0f;
		pop.label.text = "Lv UP!!";
		pop.label.fontSize = size;
		pop.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets up the next bar segment and returns true if a tween started; false means the chain is
	/// done. Example: level 3 at 30/100 to level 5 at 40/200 plays 0.3→1 (0.76 s), then 0→1 (1 s),
	/// then 0→0.2 (0.36 s).
	/// </summary>
	private bool UpdateProgress(TweenProgressValue slider) {
		if (fin) return false;
		
		if (popup)	{
			CreatePopupLabel(container.transform, 20);
			popup = false;
		}

		// Zero or less leaves the gain label empty.
		getExpLabel.text = cardGetExp <= 0 ? string.Empty : "+" + cardGetExp.ToString();

		slider.from = 0;
		slider.to = 0;

		if(prev_level<next_level) {
			if(cur_level==prev_level) {
				cur_level++;
				popup = true;
				slider.from = Mathf.Clamp01((float)prev_exp/(float)prev_exp_max);
				slider.to = 1;
				// Duration grows with the fraction covered, from 0.2 s for none to 1 s for a full
				// bar.
				slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(slider.to - slider.from));
			}
			else if(cur_level<next_level) {
				cur_level++;
				popup = true;
				slider.from = 0;
				slider.to = 1;
				slider.duration = 1.0f;
			} else {
				// If the final level has no valid max or is already full, from and to stay 0 and
				// the chain ends with no last tween.
				if (next_exp_max > 0 && next_exp < next_exp_max) {
					fin = true;
					slider.from = 0;
					slider.to = Mathf.Clamp01((float)next_exp/(float)next_exp_max);
					slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(slider.to - slider.from));
				}
			}
		} else {
			if(next_exp_max>0 && next_exp<next_exp_max) {
				fin = true;
				slider.from = Mathf.Clamp01((float)prev_exp/(float)prev_exp_max);
				slider.to = Mathf.Clamp01((float)next_exp/(float)next_exp_max);
				slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(slider.to - slider.from));
			}
		}

		// Equal ends leave nothing to animate, so the bar is set directly and false is returned.
		if (slider.from != slider.to) {
			slider.ResetToBeginning();
			slider.PlayForward();

			return true;
		}

		slider.value = (float)slider.from;

		return false;
	}

	public void StartProgress() {
		UpdateProgress(slider);
	}

	string GetLevelString(int cur, int max) {
		return cur < max ? string.Format("[000000]Lv{0}/{1}[-]", cur, max) : string.Format("[aa0000]Lv{0}/{1}[-]", cur, max);
	}

	public void OnProgressFinished() {
		if (!UpdateProgress(slider)) {
			// On the chain's end the label is set to next_level, overriding the per-step counting
			// below.
			if (prev_level < next_level) levelLabel.text = next_level.ToString();

			// The second result runs only if it gained exp or levels; SetProgressInfo resets fin
			// and popup and overwrites the shared fields, so its chain starts fresh.
			if (friendInfo != null && (friendInfo.prev_exp < friendInfo.next_exp || friendInfo.prev_level < friendInfo.next_level)) {
				SetProgressInfo(friendInfo, friendSlider);
				OnFriendProgressFinished();
			} else {
				if (next_level < level_max) {
					nextExpLabel.gameObject.SetActive(true);
					// Remaining exp to the next level, clamped so a negative difference shows 0.
					nextExpLabel.text = Mathf.Clamp(next_exp_max - next_exp, 0, int.MaxValue).ToString();
				}

				if (onFinished != null) onFinished();
			}
		} else {
			// A step started, so the level label counts up by one; a label that does not parse is
			// left as it is.
			int lv = 0;
			if (int.TryParse(levelLabel.text, out lv)) {
				lv++;
				levelLabel.text = lv.ToString();
			}
		}
	}

	public void OnFriendProgressFinished() {
		if (!UpdateProgress(friendSlider)) {
			// The shared fields now hold the second result's values, so the remaining exp shown is
			// its own.
			if (next_level < level_max) {
				nextExpLabel.gameObject.SetActive(true);
				nextExpLabel.text = Mathf.Clamp(next_exp_max - next_exp, 0, int.MaxValue).ToString();
			}

			if (onFinished != null) onFinished();
		} else {
			// When the second bar crosses a level, the first bar is emptied.
			if (popup) {
				slider.value = 0;
			}
		}
	}

	/// <summary>
	/// Jumps the bars to their final fill and disables both tweens; with no second result it does
	/// nothing. Which bar is emptied depends on whether the second result levelled, only gained
	/// exp, or neither.
	/// </summary>
	public void Skip() {
		if (friendInfo == null) return;
		if (friendInfo.prev_level < friendInfo.next_level) {
			slider.value = 0;
			slider.enabled = false;
			friendSlider.value = Mathf.Clamp01(friendInfo.next_exp_max == 0 ? 0f : (float)friendInfo.next_exp / (float)friendInfo.next_exp_max);
			friendSlider.enabled = false;
			if (friendInfo.next_level < friendInfo.max_level) {
				nextExpLabel.gameObject.SetActive(true);
				nextExpLabel.text = Mathf.Clamp(friendInfo.next_exp_max - friendInfo.next_exp, 0, int.MaxValue).ToString();
			}
		} else if (friendInfo.prev_exp < friendInfo.next_exp) {
			slider.value = Mathf.Clamp01(info.next_exp_max == 0 ? 0f : (float)info.next_exp / (float)info.next_exp_max); 
			slider.enabled = false;
			friendSlider.value = Mathf.Clamp01(friendInfo.next_exp_max == 0 ? 0f : (float)friendInfo.next_exp / (float)friendInfo.next_exp_max);
			friendSlider.enabled = false;
			if (friendInfo.next_level < friendInfo.max_level) {
				nextExpLabel.gameObject.SetActive(true);
				nextExpLabel.text = Mathf.Clamp(friendInfo.next_exp_max - friendInfo.next_exp, 0, int.MaxValue).ToString();
			}
		} else {
			friendSlider.value = 0;
			friendSlider.enabled = false;
			slider.value = Mathf.Clamp01(info.next_exp_max == 0 ? 0f : (float)info.next_exp / (float)info.next_exp_max);
			slider.enabled = false;

			if (info.next_level < info.max_level) {
				nextExpLabel.gameObject.SetActive(true);
				nextExpLabel.text = Mathf.Clamp(info.next_exp_max - info.next_exp, 0, int.MaxValue).ToString();
			}
		}
	}
}
