/*
 * Runs a stepping highlight over child anchors. The highlight cycles through the anchors whose
 * Normal child is active and stops on StopGo once the time of the curve's last key has passed.
 * Each step waits 0.1 s divided by the curve value, floored at MinSpeed. Awake maps each anchor to
 * an index. OnPlay clears every Selected marker and restarts. Update advances the highlight and
 * calls onFinish when it stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LotteryAnim : MonoBehaviour
{
	public delegate void OnFinished();

	public
		GameObject  StopGo;
	public
		AnimationCurve  animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
	public
		float       MinSpeed;

	private
		Dictionary<int, GameObject> goChildren;   
	private
		Dictionary<GameObject, int> goMappingIndex;
	private
		List<int>                   selectIndexes;
	private
		bool        isStop;
	private
		int         index;
	private
		float       elapsedTime;
	private
		float       totalInterval;
	private
		float       duration;
	public
		OnFinished  onFinish;
	#region public methods

	void Awake()
	{
		this.goChildren = new Dictionary<int, GameObject>();
		this.goMappingIndex = new Dictionary<GameObject, int>();
		this.selectIndexes = new List<int>();
		int i = 0;
		foreach (Transform child in this.gameObject.transform)
		{
			// A child counts as an anchor if its name contains Anchor. Otherwise its child named
			// Anchor_ plus the next index plus one is used, e.g. Anchor_1 for the first. Children
			// with neither are skipped without using up an index.
			Transform anchor = child.gameObject.name.Contains("Anchor") ? child : child.Find("Anchor_" + (i + 1));
			if (anchor == null)
				continue;
			this.goChildren.Add(i, anchor.gameObject);
			this.goMappingIndex.Add(anchor.gameObject, i);
			++i;
		}
		this.isStop = true;
	}

	public void OnPlay()
	{
		this.Refresh();
		this.reset();
	}

	public void Refresh()
	{
		foreach (KeyValuePair<int, GameObject> item in this.goChildren)
		{
			if (!item.Value.name.Contains("Anchor"))
				continue;
			item.Value.transform.Find("Selected").gameObject.SetActive(false);
		}
	}
	#endregion

	#region private methods
	private void reset()
	{
		isStop = false;
		refreshSelectIndexes();
		// -1 means nothing is highlighted yet, so the first step lands on position 0.
		this.index = -1;
		this.elapsedTime = 0f;
		this.totalInterval = 0f;
		this.duration = this.getDuration();
	}

	void Update()
	{
		if (isStop)
			return;

		//only one true items,return true index
		if (selectIndexes.Count <=1)
		{
			// With no selectable anchors, setHighlight ignores position 0, and onFinish still
			// fires at once.
			this.setHighlight(0, true);
			isStop = true;
			if (onFinish != null)
			{
				this.onFinish();
			}
			return;                    
		}
        

		this.elapsedTime += Time.deltaTime;
		float curved = this.animationCurve.Evaluate(this.elapsedTime);
		// Example: a curve value of 0.5 with MinSpeed 0.2 gives 0.1/0.5 = 0.2 s per step. While
		// the curve is below MinSpeed, the interval stays at 0.1/MinSpeed.
		float interval = 0.1f / (curved > MinSpeed ? curved : MinSpeed);
		if (this.elapsedTime - this.totalInterval >= interval)
		{
			this.setHighlight(this.index, false);
			this.index = this.getNextIndex(this.index);
			this.setHighlight(this.index, true);
			this.totalInterval = this.elapsedTime;
			// Stops only after the full duration and only when the highlighted anchor is StopGo,
			// so stepping continues past the duration until it lands there. StopGo must be one of
			// the mapped anchors, or the dictionary lookup throws.
			if (this.elapsedTime >= this.duration && this.goMappingIndex[this.StopGo] == this.selectIndexes[this.index])
			{
				if (onFinish != null)
				{
					this.onFinish();
				}
				isStop = true;
			}
		}
	}

	//refresh select indexes
	void refreshSelectIndexes()
	{
		this.selectIndexes.Clear();
		foreach (KeyValuePair<int, GameObject> item in this.goChildren)
		{
			if (item.Value.name.Contains("Anchor"))
			{
				GameObject normal = item.Value.gameObject.transform.Find("Normal").gameObject;
				if(normal.activeSelf)
				{
					this.selectIndexes.Add(item.Key);
				}
			}
		}
	}

	private float getDuration()
	{
		// For the default curve this is 1 s.
		return this.animationCurve[this.animationCurve.length - 1].time;
	}

	private void setHighlight(int index, bool highlight)
	{
		if (index == -1 || index >= this.selectIndexes.Count)
			return;
		int goIndex = this.selectIndexes[index];
		if (!this.goChildren.ContainsKey(goIndex))
			return;
		this.goChildren[goIndex].transform.Find("Selected").gameObject.SetActive(highlight);
	}

	private int getNextIndex(int curIndex)
	{
		// Wraps to the start after the last selectable anchor.
		if (curIndex >= this.selectIndexes.Count - 1)
			return 0;
		return curIndex + 1;
	}
	#endregion
}
