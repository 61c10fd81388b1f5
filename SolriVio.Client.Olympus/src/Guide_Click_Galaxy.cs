/*
 * Points at the Galaxy function button on the main button bar and completes when
 * NewbieGuideMonitor reports the Galaxy panel appearing while the guide is enabled.
 * canDisplayNewbieGuide requires the Galaxy module to be unlocked, the task-complete and dialog
 * panels loaded but hidden, and the main button panel active and fully unfolded. It also requires
 * that no Galaxy unlock animation is playing and that the Galaxy button is present and active.
 * displayNewbieGuide fetches that same button again with the same module key and passes it to
 * NewbieGuideDisplayer.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Galaxy : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Galaxy() : base()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Galaxy"))
            {
                return false;
            }

            // 任务完成界面上播放的时候不播放
            {
                GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
                // A null lookup also returns false, so the task-complete panel must be loaded and
                // inactive for the guide to show.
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
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Galaxy"))
            {
                return false;
            }

            // 星辰主功能按钮已经显示出来了
            GameObject functionButton = mainButtonGUIBehaviour.GetFunctionButton("Galaxy");
            // A button that exists but is inactive fails as well; activeSelf reads only the
            // button's own flag, not whether a parent is hidden.
            if (functionButton == null || !functionButton.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            GameObject functionButton = mainButtonGUIBehaviour.GetFunctionButton("Galaxy");
            // Only asserts, because canDisplayNewbieGuide already required the button; this relies
            // on nothing having changed between the two calls.
            OlympusDebug.Assert(functionButton != null);

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, functionButton, GuideDirection.Down, Vector3.zero, "点击星辰");
        }

        private void handleGUIPanelAppeared (GUIPanel guiPanel)
        {
            // Every panel appearance arrives here; any panel other than Galaxy is ignored.
            if (guiPanel != GUIPanel.Galaxy)
            {
                return;
            }

            // 打开星辰界面意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
