/*
 * Points at the Goddess function button so the player can recruit a goddess, and completes when
 * NewbieGuideMonitor reports the Goddess panel appearing while the guide is enabled. Its
 * conditions match the Goddess upgrade guide except that it makes no stage-switch check and tests
 * the recruit flag instead of the upgrade flag. Because both guides target the same button and the
 * same completion panel, opening the Goddess panel finishes whichever of them is enabled, or both.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Goddess_Conjure : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Goddess_Conjure()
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

            // 任务完成界面上播放的时候不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
                // A null lookup also returns false, so the task-complete panel must be loaded and
                // inactive.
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
            // The button must be present and active by its own flag before the guide can point at
            // it.
            if (functionButton == null || !functionButton.activeSelf)
            {
                return false;
            }

            // 有可以召唤的女神时才出来
            Character currCharacter = GameWorld.Instance.CurrentCharacter;
            // Blocks only when a character exists and cannot recruit; with no current character
            // this check is skipped, and the method returns true if the earlier checks passed.
            if (currCharacter != null && !currCharacter.CanRecruiteGoddess)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            GameObject functionButton = mainButtonGUIBehaviour.GetFunctionButton("Goddess");
            // Only asserts, because canDisplayNewbieGuide has already required this button.
            OlympusDebug.Assert(functionButton != null);

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, functionButton, GuideDirection.Down, Vector3.zero, "点击这里召唤我");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // The same panel completes the upgrade guide, so one appearance can finish both.
            if (guiPanel != GUIPanel.Goddess)
            {
                return;
            }

            // 召唤成功的时候右边的圣女神界面打开即意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
