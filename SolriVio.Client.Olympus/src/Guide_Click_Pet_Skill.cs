/*
 * Shows a prompt on the "PetSkill" function button of the MainButton panel and finishes it when
 * the Pet panel appears while the guide is showing. canDisplayNewbieGuide requires the "PetSkill"
 * module to be unlocked, no stage switch to be running, and the TaskComplete and Dialog panels to
 * exist but be hidden. The MainButton panel must be active and fully unfolded, and its "PetSkill"
 * button must exist, be active and not be playing its unlock animation. OnEnable subscribes to the
 * NewbieGuideMonitor panel event and OnDisable unsubscribes, so the two must stay paired.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Pet_Skill : NewbieGuide
    {
        public Guide_Click_Pet_Skill()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("PetSkill")) {
                return false;
            }
            // 当前在过场...
            if (GameStageManager.Instance.IsSwitchingStage()) {
                return false;
            }
            // 任务面板已打开
            GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // A lookup that returns null counts as blocked, so the TaskComplete panel must already
            // have been created for the prompt to show.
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
            // A folded bar returns false; this guide never unfolds the bar itself.
            if (!mainButtonGUIBehaviour.IsEntirelyUnfold) {
                return false;
            }
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("PetSkill")) {
                return false;
            }
            GameObject petFunction = mainButtonGUIBehaviour.GetFunctionButton("PetSkill");
            if (petFunction == null || !petFunction.activeSelf) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            // 获取目标
            MainButtonGUIBehaviour mainButtonBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            GameObject go = mainButtonBehaviour.GetFunctionButton("PetSkill");
            OlympusDebug.Assert(go != null);
            // The pointer sits on the PetSkill button, yet completion listens for the Pet panel
            // rather than a PetSkill panel.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, go, GuideDirection.Right, Vector3.zero, "点击英雄【可提升技能】");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.Pet) {
                return;
            }
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("PetSkill")) {
                return;
            }
            // Pet panels opened while the prompt is not showing are ignored.
            if (currentGuideState != GuideState.InGuide) {
                return;
            }
            finishNewbieGuide();
        }
    }
}
