/*
 * Full-screen loading overlay with four indicator styles, where each TYPE value indexes a child in
 * items. Show and Hide can fade with the alpha tween, and OnTweenFinished deactivates everything
 * once a fade-out ends. The REVOLVER style places panels around a drum driven by curAngle. Update
 * turns the drum slowly or lets a fling slow down, and OnPress and OnDrag let the user spin it.
 * The SPINE style plays animations that SetSpine must supply before Show.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class Loading : MonoBehaviour
{
	public enum TYPE
	{
		ARROW,
		REVOLVER,
		CONNECT,
		SPINE,
	}
	
	[HideInInspector]
	public TYPE lastType = TYPE.CONNECT;
	
	static float PI2 = Mathf.PI * 2;
	static float SPEED_MAX = PI2 * 3;  // 3 RPS
	static float SPEED_MIN = PI2 / 3;  // 1 turn in 3 sec
	
	[SerializeField]
	UIPanel panel;
	[SerializeField]
	UISprite overlay;
	[SerializeField]
	GameObject[] items;

	[SerializeField]
	UILabel label;
	[SerializeField]
	UISlider slider;

	[SerializeField]
	TweenAlpha alpha;
	[SerializeField]
	UISpriteAnimation connAnim;
	[SerializeField]
	ConnectSplash connSplash;

	[SerializeField]
	List<UIPanel> revolvers = new List<UIPanel>();

	[SerializeField]
	Transform leftSide;
	[SerializeField]
	Transform rightSide;

	Color defColor = new Color(0f, 0f, 0f, 0.78f);
	/// <summary>
	/// Overlay colour for transparent mode: black at almost zero alpha instead of the 0.78 dimming.
	/// </summary>
	Color transColor = new Color(0f, 0f, 0f, 0.003f);

	[SerializeField]
	int startOrder;

	[HideInInspector]
	public bool lastTrans;

	List<UIPanel> panels = new List<UIPanel>();

	Vector2 lastTouchPos = Vector2.zero;

	/// <summary>
	/// When set, Update advances the drum every frame; curTime and prevTime hold the times of the
	/// last two drag samples.
	/// </summary>
	bool updateAngle;
	float curAngle = 0f;
	float lastAngle = 0f;
	float prevAngle = 0f;
	float revSpeed = 0f; // Radian/Sec
	float scrollStartTime = 0f;
	float scrollTime = 0f;
	float curTime = 0;
	float prevTime = 0;
	
	//---------------------------------------------------------------
	[SerializeField]
	UIPanel	textPanel;
	[SerializeField]
	UILabel	msgLabel;

	void Awake() {
		foreach(var item in items) {
			item.SetActive(false);
		}

		panels.Clear();
		foreach (var panel in revolvers) {
			panels.Add(panel);
		}
	}

	void OnPress (bool isDown)
	{
		if(isDown) {
			lastTouchPos = transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition));
			lastAngle = curAngle;
			prevAngle = curAngle;
			curTime = Time.time;
			updateAngle = false;
		} else {
			// On release, speed is the last drag step's angle change over its time, e.g. 0.5 rad
			// in 0.1 s gives 5 rad/s. It is clamped to three turns a second either way.
			if (curTime > prevTime) {
				revSpeed = (curAngle - prevAngle) / (curTime - prevTime);
			} else {
				revSpeed = 0;
			}

			if (revSpeed > 0) {
				revSpeed = Mathf.Min(revSpeed, SPEED_MAX);
			} else if (revSpeed < 0) {
				revSpeed = -Mathf.Min(-revSpeed, SPEED_MAX);
			}

			scrollStartTime = Time.time;
			// The coast lasts one second for each full turn per second of speed, e.g. 5 rad/s
			// coasts for about 0.8 s.
			scrollTime = Mathf.Abs(revSpeed / PI2);

			updateAngle = true;
		}
	}

	void OnDrag (Vector2 delta)
	{
		Vector2 touchPos = transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition));
		prevTime = curTime;
		prevAngle = curAngle;
		curTime = Time.time;
		// The angle follows the touch's local y from the angle at press time; 200 units of y equal
		// half a turn.
		curAngle = lastAngle - Mathf.PI * touchPos.y / 200;
		UpdateItem(curAngle);
	}

	//---------------------------------------------------------------
	public void ShowMessage(string msg)
	{
		textPanel.gameObject.SetActive(true);
		msgLabel.text = msg;
	}
	
	public void HideMessage()
	{
		textPanel.gameObject.SetActive(false);
	}
	
	//---------------------------------------------------------------
	public UILabel GetMessageLabel()
	{
		return msgLabel;
	}

	//---------------------------------------------------------------
	public void Show(bool isTrans = false, TYPE type = TYPE.CONNECT, float duration = 0f)
	{
		lastTrans = isTrans;
		lastType = type;

		updateAngle = false;

		panel.alpha = 1f;
		overlay.color =	!isTrans ? defColor : transColor;

		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		// Only the child whose index equals the type value is active; each other child is switched
		// off.
		for (int i = 0; i < items.Length; i++)
		{
			if ((int)type == i)
			{
				if(!items[i].activeSelf) items[i].SetActive(true);
			}
			else if(items[i].activeSelf) {
				items[i].SetActive(false);
			}
		}
		
		if (type == TYPE.REVOLVER) {
			curAngle = 0;
			updateAngle = true;
		} else if (type == TYPE.CONNECT) {
			connSplash.Play();
		}

		// The first animation plays once, the middle ones are queued once each, and the last is
		// queued to loop.
		if (type == TYPE.SPINE && spine.created) {
			for (int i = 0; i < spineAnims.Count; i++) {
				if (i == 0) {
					spine.SetAnimation(spineAnims[i], false);
				} else if (spineAnims.Count <= i + 1) {
					spine.AddAnimation(spineAnims[i], true);
				} else {
					spine.AddAnimation(spineAnims[i], false);
				}
			}
		}

		if (duration > 0) {
			alpha.from = 0f;
			alpha.to = 1f;
			alpha.duration = duration;

			alpha.ResetToBeginning();
			alpha.PlayForward();
		} else {
			alpha.enabled = false;
		}
	}
	
	public void Hide(float duration = 0f)
	{
		if (duration > 0) {
			alpha.from = 1f;
			alpha.to = 0f;
			alpha.duration = duration;

			alpha.ResetToBeginning();
			alpha.PlayForward();
		} else {
			// An immediate hide also resets the spine and forgets its animation list.
			if (spine.created) {
				spine.Reset();
				spineAnims.Clear();
			}
			updateAngle = false;
			alpha.enabled = false;
			gameObject.SetActive(false);
			foreach(var item in items) {
				item.SetActive(false);
			}
		}
	}

	public void OnTweenFinished()
	{
		alpha.enabled = false;
		// A target alpha of 0 marks the tween as a fade-out; a finished fade-in only stops the
		// tween.
		if (alpha.to == 0f) {
			gameObject.SetActive(false);
			updateAngle = false;
			foreach(var item in items) {
				item.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Orders panels by x scale, smallest first; the difference is multiplied by 100 and truncated,
	/// so gaps under 0.01 count as equal.
	/// </summary>
	static Comparison<UIPanel> compare = (a, b) => {
		return (int)((a.transform.localScale.x - b.transform.localScale.x) * 100);
	};

	void Update()
	{
		if (updateAngle) {
			if (scrollTime != 0) {
				float t = Time.time - scrollStartTime;
				if (t < scrollTime) {
					// After a fling, speed falls linearly from revSpeed to zero over scrollTime;
					// once that ends, the drum returns to the slow SPEED_MIN spin.
					float a = Mathf.Lerp(revSpeed, 0, t / scrollTime);
					curAngle += Time.deltaTime * a;
				} else {
					scrollTime = 0;
				}
			} else {
				curAngle += Time.deltaTime * SPEED_MIN;
			}
			UpdateItem(curAngle);
		}

	}

	void UpdateItem(float angle)
	{
		// Panels are spaced evenly round the circle, e.g. four panels sit a quarter turn apart.
		float stride = PI2 / revolvers.Count;
		
		for (var i = 0; i < revolvers.Count; i++) {
			var panel = revolvers[i];
			
			var sin = Mathf.Sin(angle);
			var cos = Mathf.Cos(angle);
			
			var x = 0f;
			var y = sin * 100f;
			
			// Scale runs from 0.5 when cos is 1 to 1.0 when cos is -1, so panels lower on the drum
			// are drawn larger.
			var scale = 0.75f + (cos > 0f ?
			                     -Mathf.Lerp(0f, 0.25f, +cos) :
			                     +Mathf.Lerp(0f, 0.25f, -cos));
			
			panel.transform.localPosition = new Vector3(x, y, 0f);
			panel.transform.localScale = new Vector3(scale, scale, 1f);
			
			angle += stride;
		}
		
		// Sort
		panels.Sort(compare);
		for (var i = 0; i < panels.Count; i++) {
			panels[i].sortingOrder = startOrder + i;
		}
		
		// Rotate side
		leftSide.localRotation = Quaternion.Euler(0f, 0f, 360f * angle / PI2);
		rightSide.localRotation = Quaternion.Euler(0f, 0f, -360f * angle / PI2);
	}

	//---------------------------------------------------------------
	[SerializeField]
	SpineUtility spine;
	List<string> spineAnims;

	public void SetSpine(SpineUtility.SpineAsset asset, List<string> anims)
	{
		// The animation list is kept only when the spine was created; it then sorts at 5001.
		spine.Create(asset, string.Empty);
		if (spine.created) {
			spine.sortingOrder = 5001;
			spineAnims = anims;
		}
	}

	//---------------------------------------------------------------
	public bool isActive {
		get { return gameObject.activeSelf; }
	}

	public Color bgColor { set { overlay.color = value; } }
	public string loadLabel { set { label.text = value; } }
	public float loadValue { set { slider.value = value; } }
}
