/*
 * Prompts on the "Pet" function button of the MainButton panel when the Pet panel reports that an
 * upgrade is available, and finishes when the Pet panel appears during the guide. The gate matches
 * the Pet_Conjure checks with two differences: the bar must already be unfolded, and the last test
 * calls PetPanelGUIBehaviour.CanUpgradeCharacterOrPet instead of the character's conjure check.
 * Because that test reads the Pet panel, the prompt cannot show until that panel's behaviour
 * exists. The NewbieGuideMonitor subscription is added in OnEnable and removed in OnDisable.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Pet_Upgrade : NewbieGuide
    {
        public Guide_Click_Pet_Upgrade()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Pet")) {
                return false;
            }
            // 当前在过场...
            if (GameStageManager.Instance.IsSwitchingStage()) {
                return false;
            }
            // 任务面板已打开
            GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf) {
                return false;
            }
            // 如果对话框已经打开, 则暂不显示
            guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
            // An existing but open Dialog panel blocks the prompt, and so does a missing one.
            if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf) {
                return false;
            }
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonGUIBehaviour.gameObject.activeSelf) {
                return false;
            }
            // This guide has no unfold step, so a folded bar returns false.
            if (!mainButtonGUIBehaviour.IsEntirelyUnfold) {
                return false;
            }
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Pet")) {
                return false;
            }
            GameObject petFunction = mainButtonGUIBehaviour.GetFunctionButton("Pet");
            // A missing button and an inactive one both block the prompt.
            if (petFunction == null || !petFunction.activeSelf) {
                return false;
            }
            PetPanelGUIBehaviour petPanelGUI = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            // Asks the Pet panel whether an upgrade is possible; a panel not yet created blocks
            // the prompt.
            if (petPanelGUI == null || !petPanelGUI.CanUpgradeCharacterOrPet()) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            // 获取目标
            MainButtonGUIBehaviour mainButtonBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            GameObject go = mainButtonBehaviour.GetFunctionButton("Pet");
            OlympusDebug.Assert(go != null);
            // Targets the same "Pet" button as the conjure guide, so both prompts point at one
            // control and their gates decide which one can show.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, go, GuideDirection.Up, Vector3.zero, "有英雄可以升星啦");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.Pet) {
                return;
            }
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Pet")) {
                return;
            }
            // Only a guide in the InGuide state is finished by the panel event.
            if (currentGuideState != GuideState.InGuide) {
                return;
            }
            finishNewbieGuide();
        }
    }
}
