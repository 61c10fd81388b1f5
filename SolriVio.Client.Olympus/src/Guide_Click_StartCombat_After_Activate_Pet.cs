/*
 * Shows the same start-combat prompt as Guide_Click_StartCombat but with a stricter gate. The
 * CombatFormation panel must be active, the character must own at least two pets, and the panel's
 * CanActivateAnyHero must return false. Display and completion run through a GUINewbieGuide
 * component on the formation panel, and OnDisable detaches the finish handler.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_StartCombat_After_Activate_Pet : NewbieGuide
    {
        public Guide_Click_StartCombat_After_Activate_Pet()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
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
            if (formationPanel == null || !formationPanel.gameObject.activeSelf) {
                return false;
            }
            Character character = GameWorld.Instance.CurrentCharacter;
            // For example, one pet gives a Length of 1, which is below 2 and returns false; two or
            // more pets pass.
            if (character.Pets.Length < 2) {
                return false;
            }
            // While any hero can still be activated the prompt stays hidden; it appears only once
            // this returns false.
            if (formationPanel.CanActivateAnyHero()) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            CombatFormationPanelGUIBehaviour formationPanel = GUIResource.GetGUIBehaviour(GUIPanel.CombatFormation) as CombatFormationPanelGUIBehaviour;
            GUINewbieGuide guiGuide = formationPanel.gameObject.GetComponent<GUINewbieGuide>();
            // GetComponent finds any GUINewbieGuide already on the formation panel, including one
            // added by the other start-combat guide, because both use the same GameObject.
            if (guiGuide == null) {
                guiGuide = formationPanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObject toggle = formationPanel.GetButtonStartCombat();
            guiGuide.AddGuideTarget(ID, toggle, GuideDirection.Down, Vector3.zero, "戳这里进入战斗");
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Runs from the formation panel component's event and does nothing once this behaviour
            // is disabled.
            if (!this.enabled) {
                // 引导已经被5秒自动结束, 或者切换上下线等情况下被强制结束...
                return;
            }
            finishNewbieGuide();
        }
    }
}
