/*
 * Gives each modal panel an invisible full-screen click catcher. On enable, it adds a child once,
 * with a screen-sized collider placed behind the panel's widgets. A click on that child sends
 * onClickPanel to the panel, so subclasses can react to taps outside their content.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ModalGUIBehaviour : GUIBehaviour
	{
		private const string backgroundName = "BackgroundMask(Auto-Generated)";
		private const string functionClickClose = "onClickPanel";
		
		protected virtual void OnEnable()
		{
			// Looked up by name so that re-enabling the panel does not add a second mask.
			Transform background = gameObject.transform.Find(backgroundName);
			if (background == null)
			{
				GameObject go = new GameObject(backgroundName);
				go.layer = gameObject.layer;
				CommonUtils.SetParent(go, transform);
				BoxCollider collider = go.AddComponent<BoxCollider>();
				UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
				collider.size = new Vector3(Screen.width, Screen.height, 0f);
				// Screen pixels are scaled by the root's pixel-size adjustment, so the collider
				// covers the whole screen in UI units.
				collider.size *= uiRoot.GetPixelSizeAdjustment(Screen.height);
				UIWidget widget = go.AddComponent<UIWidget>();
				widget.depth = -1; // 比弹出框小1
				UIButtonMessage buttonMessage = go.AddComponent<UIButtonMessage>();
				buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
				buttonMessage.functionName = functionClickClose;
				buttonMessage.target = gameObject;
			}
		}

		protected virtual void OnDisable()
		{
			
		}
	}
}
