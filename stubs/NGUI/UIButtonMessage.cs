// Stand-in for NGUI's UIButtonMessage (stubs/NGUI): when its object gets the event named by
// trigger, it calls functionName on target (its own object when target is null), and with
// includeChildren on every object under target too, passing its own object as the argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (!includeChildren)
		{
			UICamera.Notify(target, functionName, gameObject);
			return;
		}
		foreach (Transform t in target.GetComponentsInChildren<Transform>())
		{
			UICamera.Notify(t.gameObject, functionName, gameObject);
		}
	}
}
