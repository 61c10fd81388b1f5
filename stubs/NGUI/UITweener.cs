// Stand-in for NGUI's UITweener (stubs/NGUI): the base of the tweens. While enabled it moves its
// factor from 0 to 1 (or back) over `duration` seconds (game time, or unscaled time with
// ignoreTimeScale) after `delay`, samples the animation curve, hands the result to the tween's
// OnUpdate, and, playing Once, disables itself at the end and runs onFinished. A tween enabled on
// an active object plays forward by itself.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>
	/// 1 while playing forward, -1 while playing in reverse.
	/// </summary>
	internal int direction = 1;

	bool mStarted;
	float mStartTime;
	float mFactor;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime) return;

		float delta = ignoreTimeScale && Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : Time.deltaTime;
		mFactor += duration > 0f ? direction * delta / duration : direction * 1000f;
		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				direction = -1;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				direction = 1;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1 : -1;
		enabled = true;
		Update();
	}

	/// <summary>
	/// Plays the other way from where it stands (forward from the start).
	/// </summary>
	internal void Toggle()
	{
		direction = mFactor > 0f ? -direction : 1;
		enabled = true;
	}

	/// <summary>
	/// Goes back to the start of the current direction, and waits for the delay again.
	/// </summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = direction < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Gets or adds a T on go and starts it from the beginning, playing once forward.
	/// </summary>
	internal static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.direction = 1;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
