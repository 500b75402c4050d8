/*
 * Drives the depth-of-field focus of the story camera from scenario commands. HandleCommand routes
 * a command name to one of three actions: an immediate set, a single tween, or an endless random
 * back-and-forth. All three share one TweenCameraFocus, and OnFinishedFade, hooked as its finish
 * event, decides what happens next. While randomFocus is set it starts another leg; otherwise it
 * turns the blur off once a tween ends at 20. Stop, SetFocus and TweenFocus clear randomFocus, and
 * that is what ends the random loop.
 */
using System;
using UnityEngine;

public class StoryStageCamera : MonoBehaviour
{

	// コールバックメソッドのデリゲート
	public delegate void OnFinishedCallback ();
	public OnFinishedCallback				onFinished;

	[SerializeField] private TweenCameraFocus				tweenCameraFocus;
	[SerializeField] private UnityStandardAssets.ImageEffects.DepthOfFieldDeprecated	cameraFocus;
	bool	inProgress = false;

	/// <summary>
	/// Settings for one random focus loop. The to value defaults to 0, and each leg lasts between
	/// minTime and maxTime seconds.
	/// </summary>
	class RandomFocusStatus {
		public float		from = 20.0f;
		public float		to;
		public bool			reverse;
		public float		minTime = 0.5f;
		public float		maxTime = 1.0f;
	}
	StoryStageCamera.RandomFocusStatus	randomFocus;
	bool			keepFade = false;
	float			lastTime = 0;
	Vector2			keepRange = Vector2.zero;
	
	public bool IsProgress()
	{
		return inProgress;
	}

	// コマンドハンドル
	public bool HandleCommand(string name, StoryData.Command cmd)
	{
		// Unrecognised names are ignored and still report success.
		switch(name)
		{
		case "set_focus": return SetFocus(cmd);
		case "tween_focus": return TweenFocus(cmd);
		case "rand_focus": return RandomFocus(cmd);
		}
		return true;
	}

	bool SetFocus(StoryData.Command cmd)
	{
		// Halts any running tween or random loop first, so it cannot overwrite the value set here.
		Stop();
		float val = 20.0f;
		if (cmd.args.ContainsKey("value")) val = float.Parse(cmd.args["value"]);
		cameraFocus.focalSize = val;
		// A focal size of 20 counts as no blur, so the effect is switched off at 20 or above.
		cameraFocus.enabled = (val < 20.0f);
		return true;
	}

	bool TweenFocus(StoryData.Command cmd)
	{
		randomFocus = null;
		// Starts from the current focal size unless "from" is given, in which case the tween value
		// jumps there at once. The target defaults to 20, which also disables the effect when the
		// tween ends.
		tweenCameraFocus.from = cameraFocus.focalSize;
		tweenCameraFocus.to = 20.0f;
		tweenCameraFocus.duration = cmd.time;
		if (cmd.args.ContainsKey("from"))
		{
			tweenCameraFocus.from = float.Parse(cmd.args["from"]);
			tweenCameraFocus.value = tweenCameraFocus.from;
		}
		if (cmd.args.ContainsKey("to")) tweenCameraFocus.to = float.Parse(cmd.args["to"]);
		EventDelegate.Set(tweenCameraFocus.onFinished, OnFinishedFade);
		cameraFocus.enabled = true;
		tweenCameraFocus.ResetToBeginning();
		tweenCameraFocus.PlayForward();
		return true;
	}
	
	bool RandomFocus(StoryData.Command cmd)
	{
		randomFocus = new RandomFocusStatus();
		if (cmd.args.ContainsKey("from")) randomFocus.from = float.Parse(cmd.args["from"]);
		if (cmd.args.ContainsKey("to")) randomFocus.to = float.Parse(cmd.args["to"]);
		if (cmd.args.ContainsKey("min")) randomFocus.minTime = float.Parse(cmd.args["min"]);
		if (cmd.args.ContainsKey("max")) randomFocus.maxTime = float.Parse(cmd.args["max"]);
		// A tween that is already running is left alone, and its finish event picks up the new
		// loop only if OnFinishedFade is its handler. When the tween is idle, the first leg runs
		// forward over cmd.time and reverse is set so the next leg plays back.
		if (tweenCameraFocus.enabled == false)
		{
			tweenCameraFocus.from = randomFocus.from;
			tweenCameraFocus.to = randomFocus.to;
			tweenCameraFocus.duration = cmd.time;
			randomFocus.reverse = true;
			EventDelegate.Set(tweenCameraFocus.onFinished, OnFinishedFade);
			cameraFocus.enabled = true;
			tweenCameraFocus.ResetToBeginning();
			tweenCameraFocus.PlayForward();
		}
		return true;
	}
	
	bool FadeAnimation(bool forward, StoryData.Command cmd)
	{
		// Forward restarts from 0 towards 1, and backward runs from the current value to 0. Either
		// target can be replaced by "to".
		if (forward)
		{
			tweenCameraFocus.value = 0;
			tweenCameraFocus.from = 0.0f;
			tweenCameraFocus.to = 1.0f;
		}
		else
		{
			tweenCameraFocus.from = tweenCameraFocus.value;
			tweenCameraFocus.to = 0.0f;
		}
		if (cmd.args.ContainsKey("to")) tweenCameraFocus.to = float.Parse(cmd.args["to"]);

 		keepFade = false;
		keepRange = Vector2.zero;
		// With "range", keepRange holds the target in x and the parsed range in y; otherwise it
		// stays zero.
		if (cmd.args.ContainsKey("range"))
		{
			keepRange.x = tweenCameraFocus.to;
			keepRange.y = float.Parse(cmd.args["range"]);
		}

		tweenCameraFocus.duration = cmd.time;
		tweenCameraFocus.onFinished.Clear();
        EventDelegate.Set(tweenCameraFocus.onFinished, OnFinishedFade);
		tweenCameraFocus.ResetToBeginning();
		tweenCameraFocus.PlayForward();
		return true;
	}

	// フェード終了処理
	void OnFinishedFade()
	{
		if (randomFocus != null)
		{
			tweenCameraFocus.from = randomFocus.from;
			tweenCameraFocus.to = randomFocus.to;
			// Each leg picks a fresh duration, so with the defaults a leg takes 0.5 to 1.0
			// seconds. Reverse then flips, so legs alternate between from→to and to→from.
			tweenCameraFocus.duration = UnityEngine.Random.Range(randomFocus.minTime, randomFocus.maxTime);
			if (randomFocus.reverse) tweenCameraFocus.PlayReverse(); else tweenCameraFocus.PlayForward();
			randomFocus.reverse = !randomFocus.reverse;
		}
		else if (tweenCameraFocus.to == 20.0f)
		{
			cameraFocus.enabled = false;
		}
	}

    public void Stop()
	{
		// Disabling the tween component stops it updating, and clearing randomFocus keeps a later
		// finish event from starting another leg.
		tweenCameraFocus.enabled = false;
		randomFocus = null;
	}

	// 更新処理
	void Update ()
	{
	}
}
