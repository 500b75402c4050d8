// Stand-in for NGUI (Tasharen's UI kit): TypewriterEffect (reveals its label's text a few characters per second).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Shows the UILabel's text on the same object a character at a time (charsPerSecond), then runs onFinished.</summary>
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel mLabel;
	string mFullText = string.Empty;
	float mOffset;
	bool mReset = true;
	bool mActive;

	public bool isActive { get { return mActive; } }

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	/// <summary>Starts over from the label's current text.</summary>
	public void ResetToBeginning()
	{
		mReset = true;
		mActive = true;
		Update();
	}

	/// <summary>Shows the whole text at once and runs onFinished.</summary>
	public void Finish()
	{
		if (!mActive) return;
		if (mReset) Begin();
		mActive = false;
		mOffset = mFullText.Length;
		if (mLabel != null) mLabel.text = mFullText;
		EventDelegate.Execute(onFinished);
	}

	void Begin()
	{
		mReset = false;
		mLabel = GetComponent<UILabel>();
		mFullText = mLabel != null ? mLabel.text ?? string.Empty : string.Empty;
		mOffset = 0f;
	}

	void Update()
	{
		if (!mActive) return;
		if (mReset) Begin();
		mOffset += Mathf.Max(1, charsPerSecond) * Time.deltaTime;
		int shown = Mathf.Min(mFullText.Length, (int)mOffset);
		if (mLabel != null) mLabel.text = mFullText.Substring(0, shown);
		if (shown >= mFullText.Length) Finish();
	}
}
