/*
 * Inside the open Mission panel, highlights the entry stored under "Button_EliteMission" and ends
 * once that highlight finishes. canDisplayNewbieGuide requires the EliteMission module to be
 * unlocked and the panel to be active and to approve the guide through CanGuideClickEliteMission.
 * displayNewbieGuide attaches or reuses the panel's GUINewbieGuide component and subscribes to its
 * finish event, and OnDisable unsubscribes.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_EliteMission : NewbieGuide
    {
        public Guide_Click_EliteMission()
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
            // The panel is fetched fresh; if the panel or its component is missing, there is
            // nothing to unsubscribe.
            MissionPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            if (panel != null)
            {
                GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
                if (guide != null)
                {
                    guide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("EliteMission"))
            {
                return false;
            }

            MissionPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            // The conditions are evaluated left to right, so CanGuideClickEliteMission is only
            // called on a non-null, active panel.
            if (panel == null || !panel.gameObject.activeSelf || !panel.CanGuideClickEliteMission())
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            // No null check: this relies on canDisplayNewbieGuide having passed.
            MissionPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Mission) as MissionPanelGUIBehaviour;
            GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
            if (guide == null)
            {
                // The GUINewbieGuide component is added only if the panel does not already have
                // one.
                guide = panel.gameObject.AddComponent<GUINewbieGuide>();
            }
            
            GameObjectRef panelRef = panel.gameObject.GetComponent<GameObjectRef>();
            GameObject targetButton = panelRef["Button_EliteMission"];
            // The hint sits above the button (Up), with no offset.
            guide.AddGuideTarget(this.ID, targetButton, GuideDirection.Up, Vector3.zero, "点击精英副本");
            guide.OnGUIGuideFinished += new Action(handleOnGuideFinished);
            guide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Stops a disabled guide from finishing when the component raises its event.
            if (!this.enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
