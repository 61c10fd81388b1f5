// Stand-in for NGUI's EventDelegate (stubs/NGUI): a callback kept in a list that tweens and
// UIPlayTween run when they finish. A one-shot entry leaves the list after it ran.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	bool oneShot;
	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate del in list)
		{
			if (del != null && del.mCallback == callback) return del;
		}
		EventDelegate added = new EventDelegate(callback);
		added.oneShot = oneShot;
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].mCallback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs each entry in order. A callback may clear or change the list while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				list.RemoveAt(i);
				continue;
			}
			del.Execute();
			if (i >= list.Count) break;
			if (list[i] != del) continue;
			if (del.oneShot)
			{
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}
}
