/*
 * Points at the start-combat button on the CombatFormation panel whenever that panel exists and is
 * active. It uses a GUINewbieGuide component that is added to the panel on first use. The guide
 * finishes when the component raises OnGUIGuideFinished while this behaviour is still enabled, and
 * OnDisable detaches that handler from the panel's component.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_StartCombat : NewbieGuide
    {
        public Guide_Click_StartCombat()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The handler lives on the formation panel's component, so it is detached here; a null
            // panel or component leaves nothing to detach.
            CombatFormationPanelGUIBehaviour formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            if (formationPanel != null) {
                GUINewbieGuide guiGuide = formationPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null) {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            CombatFormationPanelGUIBehaviour formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            // This is the only gate: there is no module unlock, stage or character check.
            if (formationPanel == null || !formationPanel.gameObject.activeSelf) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            CombatFormationPanelGUIBehaviour formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            GUINewbieGuide guiGuide = formationPanel.gameObject.GetComponent<GUINewbieGuide>();
            // Created on first display and reused afterwards through GetComponent.
            if (guiGuide == null) {
                guiGuide = formationPanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObject toggle = formationPanel.GetButtonStartCombat();
            // The pointer opens below the button, with no offset.
            guiGuide.AddGuideTarget(ID, toggle, GuideDirection.Down, Vector3.zero, "戳这里进入战斗");
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!this.enabled) {
                // 引导已经被5秒自动结束, 或者切换上下线等情况下被强制结束...
                return;
            }
            finishNewbieGuide();
        }
    }
}
