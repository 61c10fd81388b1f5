/*
 * Points at the scene NPC tied to the "Slave" module in the CityTown stage and finishes when the
 * SlaveFunction panel appears. canDisplayNewbieGuide requires the current stage tag to be
 * CityTown, the CityTownStage to be initialised and the module to be unlocked. The TaskComplete
 * and Dialog panels must exist but be hidden, the MainButton panel must be active, and no "Slave"
 * unlock animation may be playing. The finish handler does not check the guide state, so any
 * SlaveFunction appearance while the guide is enabled finishes it.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Slave_Capture : NewbieGuide
    {
        public Guide_Click_Slave_Capture()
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
            // The tag check alone does not guarantee a usable stage object; the cast and the
            // InitOK check make the scene lookup in displayNewbieGuide valid.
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
            // The NPC is found through the stage scene's CityTownSceneBehaviour, so the scene must
            // carry that component.
            CityTownSceneBehaviour sceneBehaviour = stage.Scene.GetComponent<CityTownSceneBehaviour>();
            GameObject goNPC = sceneBehaviour.GetNPCByModuleName("Slave");
            OlympusDebug.Assert(goNPC != null, "Npc for Slave not found!");
            // Passes an offset of 250 on y, where the button-based guides pass Vector3.zero.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, goNPC, GuideDirection.Up, new Vector3(0f, 250f, 0f), "奴役之神可以让我们获得更多金币");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.SlaveFunction) {
                return;
            }
            // No InGuide check here: the panel appearing finishes the guide whatever its current
            // state.
            finishNewbieGuide();
        }
    }
}
