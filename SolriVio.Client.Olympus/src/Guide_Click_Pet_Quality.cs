/*
 * Shows a prompt on the "HallowPower" function button of the MainButton panel and finishes it when
 * the Pet panel appears. canDisplayNewbieGuide requires all of the following: the "HallowPower"
 * module is unlocked and no stage switch is running. The TaskComplete and Dialog panels exist but
 * are hidden, and the MainButton panel is active and fully unfolded with no "HallowPower" unlock
 * animation playing. The button must exist and be active, and the character's
 * CanInstallItemForSelfOrPet must be true. The panel event handler is added in OnEnable and
 * removed in OnDisable.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Pet_Quality : NewbieGuide
    {
        public Guide_Click_Pet_Quality()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower")) {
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
            if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf) {
                return false;
            }

            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonGUIBehaviour.gameObject.activeSelf) {
                return false;
            }
            // The bar must already be unfolded; this guide has no unfold step of its own, so a
            // folded bar returns false.
            if (!mainButtonGUIBehaviour.IsEntirelyUnfold) {
                return false;
            }
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("HallowPower")) {
                return false;
            }
            GameObject powerFunction = mainButtonGUIBehaviour.GetFunctionButton("HallowPower");
            if (powerFunction == null || !powerFunction.activeSelf) {
                return false;
            }

            // The character is read only after every UI check has passed; any earlier failure
            // returns before this point.
            Character character = GameWorld.Instance.CurrentCharacter;
            if (!character.CanInstallItemForSelfOrPet) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            // 获取目标
            MainButtonGUIBehaviour mainButtonBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            GameObject go = mainButtonBehaviour.GetFunctionButton("HallowPower");
            OlympusDebug.Assert(go != null);
            // The pointer targets the HallowPower button, but completion depends on the Pet panel
            // appearing rather than any HallowPower panel.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, go, GuideDirection.Right, Vector3.zero, "我们刚刚获得了【神力】！快让英雄装备上它！");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.Pet) {
                return;
            }
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower")) {
                return;
            }
            // Only a guide in the InGuide state is finished; a Pet panel opened before the prompt
            // shows is ignored.
            if (currentGuideState != GuideState.InGuide) {
                return;
            }
            finishNewbieGuide();
        }
    }
}
