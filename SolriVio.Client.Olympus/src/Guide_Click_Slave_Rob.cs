/*
 * Uses the same gate, target and finish rule as the capture guide and differs only in its prompt
 * text. It points at the "Slave" NPC once the CityTown stage is initialised, the module is
 * unlocked, the TaskComplete and Dialog panels exist but are hidden, and the MainButton panel is
 * active with no "Slave" unlock animation playing. It finishes on any SlaveFunction panel
 * appearance while enabled. Because both guides target one NPC, their gates alone do not decide
 * which prompt shows.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Slave_Rob : NewbieGuide
    {
        public Guide_Click_Slave_Rob()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            NewbieGuideMonitor.Instance.GUIPanelAppeared += handleGUIPanelAppeared;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            NewbieGuideMonitor.Instance.GUIPanelAppeared -= handleGUIPanelAppeared;
        }

        protected override bool canDisplayNewbieGuide()
        {
            StageTag stageTag = GameStageManager.Instance.CurrentTag;
            // 非天界, 不显示
            if (stageTag != StageTag.CityTown) {
                return false;
            }
            // The cast and InitOK check guard the scene lookup in displayNewbieGuide, which only
            // asserts the same condition.
            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if (stage == null || !stage.InitOK) {
                return false;
            }

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Slave")) {
                return false;
            }
            // 任务面板已打开
            GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf) {
                return false;
            }
            // 如果对话框已经打开, 则暂不显示
            guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
            if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf) {
                return false;
            }

            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonGUIBehaviour.gameObject.activeSelf) {
                return false;
            }
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Slave")) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            OlympusDebug.Assert(stage != null && stage.InitOK);
            // The stage scene must carry a CityTownSceneBehaviour for the NPC lookup to work.
            CityTownSceneBehaviour sceneBehaviour = stage.Scene.GetComponent<CityTownSceneBehaviour>();
            GameObject goNPC = sceneBehaviour.GetNPCByModuleName("Slave");
            OlympusDebug.Assert(goNPC != null, "Npc for Slave not found!");
            // The NPC anchor is shifted by 250 on y, the same offset the capture guide uses.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, goNPC, GuideDirection.Up, new Vector3(0f, 250f, 0f), "点击抢夺奴隶");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.SlaveFunction) {
                return;
            }
            // The guide state is not checked, so the panel appearing ends the guide even if the
            // prompt was never shown.
            finishNewbieGuide();
        }
    }
}
