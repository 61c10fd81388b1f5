/*
 * Newbie guide for activating the galaxy. It may show only when the Galaxy module is unlocked and
 * its panel is active. It then attaches a GUINewbieGuide to the panel if needed, targets the
 * object registered as Activation, and starts it. The guide finishes when that GUI guide reports
 * it is done while this guide is enabled.
 */
using UnityEngine;

using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
	public class Guide_Activate_Galaxy : NewbieGuide
	{
		protected override void OnEnable()
		{
			base.OnEnable();
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			// The finish handler is subscribed in displayNewbieGuide rather than OnEnable, so it
			// is removed here from the panel's guide if the panel and component still exist.
			GalaxyPanelGUIBehaviour galaxyPanel = GUIResource.GetGUIBehaviour(GUIPanel.Galaxy) as GalaxyPanelGUIBehaviour;
			if (galaxyPanel != null)
			{
				GUINewbieGuide newbieGuide = galaxyPanel.gameObject.GetComponent<GUINewbieGuide>();
				if (newbieGuide != null)
				{
					newbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
				}
			}
		}
		
		protected override bool canDisplayNewbieGuide()
		{
			// 星辰界面存在且激活
			if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Galaxy"))
			{
				return false;
			}
			GUIBehaviour galaxyPanel = GUIResource.GetGUIBehaviour(GUIPanel.Galaxy);
			if (galaxyPanel == null || !galaxyPanel.gameObject.activeSelf)
			{
				return false;
			}
			return true;
		}
		
		protected override void displayNewbieGuide()
		{
			GalaxyPanelGUIBehaviour galaxyPanel = GUIResource.GetGUIBehaviour(GUIPanel.Galaxy) as GalaxyPanelGUIBehaviour;
			GUINewbieGuide newbieGuide = galaxyPanel.gameObject.GetComponent<GUINewbieGuide>();
			if (newbieGuide == null)
			{
				// An existing component is reused, so repeated displays go to the same
				// GUINewbieGuide.
				newbieGuide = galaxyPanel.gameObject.AddComponent<GUINewbieGuide>();
			}
			GameObjectRef objectRef = galaxyPanel.gameObject.GetComponent<GameObjectRef>();
			GameObject buttonActivate = objectRef["Activation"];
			newbieGuide.AddGuideTarget(this.ID, buttonActivate, GuideDirection.Left, Vector3.zero, "点击激活星辰");
			newbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
			
			newbieGuide.StartGuide();
		}
		
		private void handleOnGuideFinished()
		{
			if (!this.enabled)
			{
				return;
			}
			this.finishNewbieGuide();
		}
		
	}
}
