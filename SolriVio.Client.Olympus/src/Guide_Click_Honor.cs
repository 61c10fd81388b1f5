/*
 * Holds a guide for the Honor function button that completes when NewbieGuideMonitor reports the
 * Honor panel appearing while the guide is enabled. Its canDisplayNewbieGuide returns false
 * unconditionally, so that check never approves display, while displayNewbieGuide would point at
 * the Honor button through NewbieGuideDisplayer.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Honor : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Honor() : base()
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
            return false;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour mainButtonGUIBehaviour =GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            GameObject functionButton = mainButtonGUIBehaviour.GetFunctionButton("Honor");
            OlympusDebug.Assert(functionButton != null);

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, functionButton, GuideDirection.Up, Vector3.zero, "荣誉系统开启了，我们可以得到更多的女神了！");
        }

        private void handleGUIPanelAppeared (GUIPanel guiPanel)
        {
            // Completion depends only on the Honor panel appearing, so the guide can finish
            // without ever being displayed.
            if (guiPanel != GUIPanel.Honor)
            {
                return;
            }

            // 打开荣誉界面意味着完成新手引导
            finishNewbieGuide();
        }
    }
}
