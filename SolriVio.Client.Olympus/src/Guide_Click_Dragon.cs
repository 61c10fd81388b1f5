/*
 * Inside the open Adventure panel, highlights the entry stored under "Dragon_Button" and ends once
 * that highlight finishes. canDisplayNewbieGuide requires the Dragon module to be unlocked, no
 * stage switch in progress, and an active Adventure panel. displayNewbieGuide attaches or reuses
 * the panel's GUINewbieGuide component, adds the target and subscribes to the finish event, which
 * OnDisable removes again.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Dragon : NewbieGuide
    {
        public Guide_Click_Dragon()
            : base()
        {
            
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The panel is looked up again here, so cleanup works even if displayNewbieGuide never
            // ran.
            AdventurePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Adventure)as AdventurePanelGUIBehaviour;
            if(panel != null)
            {
                GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
                if(guide != null)
                {
                    guide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon"))
            {
                return false;
            }

            // The guide waits while a stage switch is in progress.
            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            AdventurePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (panel == null || !panel.gameObject.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            // No null check: this relies on canDisplayNewbieGuide having just confirmed an active
            // Adventure panel.
            AdventurePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
            if (guide == null)
            {
                // The GUINewbieGuide component is created on the panel only if it is not already
                // there.
                guide = panel.gameObject.AddComponent<GUINewbieGuide>();
            }
            
            GameObjectRef panelRef = panel.gameObject.GetComponent<GameObjectRef>();
            GameObject targetButton = panelRef["Dragon_Button"];
            // The hint points left at the button, with no offset.
            guide.AddGuideTarget(this.ID, targetButton, GuideDirection.Left, Vector3.zero, "戳这里开启龙之宝藏");
            // This subscription must be removed in OnDisable.
            guide.OnGUIGuideFinished += new Action(handleOnGuideFinished);
            guide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Ignores the component's finish event once this guide is disabled.
            if (!this.enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
