/*
 * Highlights the GodTrial button on the adventure panel and completes when that panel's
 * GUINewbieGuide reports the guide finished. Display needs the GodTrial module to be unlocked, no
 * stage switch in progress, and the adventure panel loaded and active. The finished handler is
 * added in displayNewbieGuide and removed in OnDisable. The component it works through is the same
 * one the Expedition guide fetches or adds on this panel.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_GodTrial : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_GodTrial() : base()
        {

        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // A fresh lookup; with no panel or no component there is no handler to detach.
            AdventurePanelGUIBehaviour adventureBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (adventureBehaviour != null)
            {
                GUINewbieGuide guuNewbieGuide = adventureBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guuNewbieGuide != null)
                {
                    guuNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial"))
            {
                return false;
            }

            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            // 冒险界面得是激活状态
            AdventurePanelGUIBehaviour adventrueBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;
            if (adventrueBehaviour == null || !adventrueBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            AdventurePanelGUIBehaviour adventureBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Adventure) as AdventurePanelGUIBehaviour;

            // The existing component is reused; only a panel without one gets a new
            // GUINewbieGuide.
            GUINewbieGuide guiNewbieGuide = adventureBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = adventureBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = adventureBehaviour.gameObject.GetComponent<GameObjectRef>();
            // Looked up by GameObjectRef key, just as the Expedition guide reads its own button
            // from the same panel.
            GameObject godTrialButton = objRef["GodTrial_Button"];

            guiNewbieGuide.AddGuideTarget(ID, godTrialButton, GuideDirection.Up, Vector3.zero, "戳这里开启女神试炼");

            // Attached after AddGuideTarget and before StartGuide, and detached in OnDisable; each
            // display adds one more subscription.
            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;

            guiNewbieGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // A disabled guide ignores the finish event and stays incomplete.
            if (!enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
