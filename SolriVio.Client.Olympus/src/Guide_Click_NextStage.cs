/*
 * Guides the player to the next-stage button on the mission reward panel and completes when the
 * panel's GUINewbieGuide reports the guide finished. Display requires the reward panel to be
 * loaded and active, and the next-stage button to be active both by its own flag and in the
 * hierarchy. displayNewbieGuide reads the same button by the same GameObjectRef key, registers it,
 * attaches the finished handler and starts the guide; OnDisable removes the handler.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_NextStage : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_NextStage() : base()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();       
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The panel is looked up again; with no panel or no component, nothing is detached.
            MissionRewardPanelGUIBehaviour missionRewardPanelBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MissionReward) as MissionRewardPanelGUIBehaviour;
            if (missionRewardPanelBehaviour != null)
            {
                GUINewbieGuide guuNewbieGuide = missionRewardPanelBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guuNewbieGuide != null)
                {
                    guuNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            MissionRewardPanelGUIBehaviour missionRewardPanelBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MissionReward) as MissionRewardPanelGUIBehaviour;
            if (missionRewardPanelBehaviour == null || !missionRewardPanelBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            GameObjectRef objRef = missionRewardPanelBehaviour.gameObject.GetComponent<GameObjectRef>();
            // Reads the button by key; displayNewbieGuide reads the same key again, so both must
            // stay in step.
            GameObject btnNextStage = objRef["Button_NextStage_Background"];
            // activeInHierarchy is false if the button or any parent is inactive, so a button
            // inside a hidden group fails even when its own flag is set.
            if (!btnNextStage.activeInHierarchy || !btnNextStage.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            MissionRewardPanelGUIBehaviour missionRewardPanelBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MissionReward) as MissionRewardPanelGUIBehaviour;

            GUINewbieGuide guiNewbieGuide = missionRewardPanelBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                // A component is added only if the panel lacks one.
                guiNewbieGuide = missionRewardPanelBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = missionRewardPanelBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject btnNextStage = objRef["Button_NextStage_Background"];

            guiNewbieGuide.AddGuideTarget(ID, btnNextStage, GuideDirection.Up, Vector3.zero, "戳这里继续");

            // Attached before StartGuide so the handler is in place when the guide runs.
            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;

            guiNewbieGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // A finish reported while the guide is disabled is ignored.
            if (!enabled)
            {
                return;   
            }

            finishNewbieGuide();
        }
    }
}
