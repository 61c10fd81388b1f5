// Stand-in for NGUI's UICamera (stubs/NGUI). It casts no rays: the host says which object a tap or
// drag hit, through Click, Press and Drag, and UICamera delivers OnPress, OnClick, OnDrag and
// OnSelect to that object's scripts by name, as NGUI's event messages.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum EventType
	{
		World_3D,
		UI_3D,
	}

	public enum ClickNotification
	{
		None,
		Always,
	}

	public class MouseOrTouch
	{
		public Vector2 delta;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static readonly List<UICamera> list = new List<UICamera>();
	static GameObject mSelected;

	public static GameObject hoveredObject;
	public static RaycastHit lastHit;
	public static MouseOrTouch currentTouch;

	public EventType eventType = EventType.UI_3D;
	public LayerMask eventReceiverMask = -1;
	public bool allowMultiTouch = true;

	/// <summary>
	/// The camera of the first active UICamera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera cam in list)
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam.GetComponent<Camera>();
			}
			return null;
		}
	}

	/// <summary>
	/// Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one.
	/// </summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	void Awake()
	{
		list.Add(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}

	/// <summary>
	/// A tap on go: pressed, released, then clicked unless a handler turned the click off.
	/// </summary>
	public static void Click(GameObject go)
	{
		Press(go, true);
		bool click = currentTouch.clickNotification != ClickNotification.None;
		Press(go, false);
		if (click) Notify(go, "OnClick", null);
	}

	public static void Press(GameObject go, bool pressed)
	{
		if (pressed || currentTouch == null)
		{
			currentTouch = new MouseOrTouch();
			hoveredObject = go;
			// The ray of the touch hits the object's collider, as the event camera's raycast does.
			Collider c = go == null ? null : go.GetComponent<Collider>();
			if (c != null) Physics.Raycast(c.bounds.center + Vector3.up * 1000f, Vector3.down, out lastHit, float.PositiveInfinity, 1 << go.layer);
		}
		if (pressed) selectedObject = go;
		Notify(go, "OnPress", pressed);
	}

	/// <summary>
	/// A drag on go by delta in screen pixels: pressed, dragged, released; no click follows.
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		Press(go, true);
		currentTouch.delta = delta;
		currentTouch.clickNotification = ClickNotification.None;
		Notify(go, "OnDrag", delta);
		Press(go, false);
	}

	/// <summary>
	/// Calls the method named funcName on the scripts of an active go, as SendMessage does.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
