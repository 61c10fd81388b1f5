// Stand-in for NGUI's UIPlayTween (stubs/NGUI): on its trigger, or when Play is called, it plays
// the tweens of tweenGroup on tweenTarget (its own object when null; with includeChildren also the
// tweens under it). When all of them have finished it deactivates the target if
// disableWhenFinished asks for it in the direction played, then runs onFinished.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public bool resetIfDisabled = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int mActive;
	int mDirection;
	GameObject mTarget;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play(true);
	}

	void OnPress(bool isPressed)
	{
		if (enabled && (trigger == Trigger.OnPress || trigger == (isPressed ? Trigger.OnPressTrue : Trigger.OnPressFalse))) Play(isPressed);
	}

	public void Play(bool forward)
	{
		mActive = 0;
		mTarget = tweenTarget == null ? gameObject : tweenTarget;
		if (!mTarget.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			mTarget.SetActive(true);
		}
		UITweener[] tweens = includeChildren ? mTarget.GetComponentsInChildren<UITweener>() : mTarget.GetComponents<UITweener>();
		if (playDirection == Direction.Reverse) forward = !forward;
		mDirection = forward ? 1 : -1;
		List<UITweener> group = new List<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup == tweenGroup) group.Add(tw);
		}
		if (group.Count == 0)
		{
			if (disableWhenFinished != DisableCondition.DoNotDisable) mTarget.SetActive(false);
			return;
		}
		mActive = group.Count;
		foreach (UITweener tw in group)
		{
			EventDelegate.Add(tw.onFinished, OnTweenFinished, true);
			if (playDirection == Direction.Toggle)
			{
				tw.Toggle();
				mDirection = tw.direction;
				continue;
			}
			if (resetOnPlay || (resetIfDisabled && !tw.enabled))
			{
				tw.direction = mDirection;
				tw.ResetToBeginning();
			}
			tw.Play(forward);
		}
	}

	void OnTweenFinished()
	{
		if (--mActive != 0) return;
		if (disableWhenFinished != DisableCondition.DoNotDisable && (int)disableWhenFinished == mDirection) mTarget.SetActive(false);
		EventDelegate.Execute(onFinished);
	}
}
