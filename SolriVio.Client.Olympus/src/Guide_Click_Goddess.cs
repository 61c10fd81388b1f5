/*
 * Points at the Goddess function button on the main button bar while the current character has a
 * goddess that can be upgraded, and completes when NewbieGuideMonitor reports the Goddess panel
 * appearing. canDisplayNewbieGuide checks that the Goddess module is unlocked, that no stage
 * switch is in progress, and that the task-complete and dialog panels are loaded but hidden. It
 * also checks that the main button panel is active and fully unfolded, that no Goddess unlock
 * animation is playing, that the button is present and active, and that the upgrade flag is set.
 * displayNewbieGuide reuses the button lookup.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Goddess : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Goddess()
            : base()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Goddess"))
            {
                return false;
            }

            // Also refuses during a stage switch, a check that the Goddess_Conjure guide for the
            // same button does not make.
            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            // 任务完成界面上播放的时候不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
                // A null lookup also returns false, so the panel must be loaded and inactive.
                if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf)
                {
                    return false;
                }
            }

            //创建角色不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
                if (guiBehaviour == null || guiBehaviour.gameObject.activeSelf)
                {
                    return false;
                }
            }

            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonGUIBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            // 只有主按钮展开的时候方才显示此界面
            if (!mainButtonGUIBehaviour.IsEntirelyUnfold)
            {
                return false;
            }

            // 播放进阶展开的时候不播放新手引导
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Goddess"))
            {
                return false;
            }

            // 女神主功能按钮已经显示出来了
            GameObject functionButton = mainButtonGUIBehaviour.GetFunctionButton("Goddess");
            // The button must exist and have its own active flag set.
            if (functionButton == null || !functionButton.activeSelf)
            {
                return false;
            }

            // 有可以升级的女神时才出来
            Character currCharacter = GameWorld.Instance.CurrentCharacter;
            // The upgrade flag separates this guide from the recruit guide, which points at the
            // same button and completes on the same panel.
            if (!currCharacter.CanUpgradedGoddess)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            GameObject functionButton = mainButtonGUIBehaviour.GetFunctionButton("Goddess");
            // Only asserts, relying on canDisplayNewbieGuide having just found the button.
            OlympusDebug.Assert(functionButton != null);

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, functionButton, GuideDirection.Down, Vector3.zero, "点击女神");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // Only the Goddess panel completes the guide; other panels are ignored.
            if (guiPanel != GUIPanel.Goddess)
            {
                return;
            }

            // 打开女神界面意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
