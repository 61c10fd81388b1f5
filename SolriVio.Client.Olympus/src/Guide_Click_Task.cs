/*
 * Points the player at the main-menu Task button once the Task module is unlocked, and ends the
 * guide when the Task panel itself opens. canDisplayNewbieGuide requires the module to be
 * unlocked, the TaskComplete and Dialog panels to be hidden, and the Task button to be visible
 * with its unlock effect not playing. displayNewbieGuide then anchors the hint to that same button
 * through NewbieGuideDisplayer. Completion comes from NewbieGuideMonitor's GUIPanelAppeared event,
 * which is subscribed in OnEnable and removed in OnDisable, so the handler runs only while the
 * component is enabled.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Task : NewbieGuide
    {
        public Guide_Click_Task()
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Task"))
            {
                return false;
            }
			
			GUIBehaviour achievementPanel = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
			// A null panel also returns false, so the guide waits until the TaskComplete panel has
			// been loaded and is hidden, not merely absent.
			if (achievementPanel == null || achievementPanel.gameObject.activeSelf == true )
			{
				return false;
			}
			
			GUIBehaviour dialogPanel = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
			if (dialogPanel == null || dialogPanel.gameObject.activeSelf == true)
			{
				return false;
			}
			
			
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mainButtonGUIBehaviour.gameObject.activeSelf == false)
            {
                return false;
            }

            // While the Task button's unlock effect is still playing, the hint is held back.
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Task"))
            {
                return false;
            }

            GameObject button = mainButtonGUIBehaviour.GetModuleButton("Task");
            // activeInHierarchy is also false when any parent is inactive, so a button that is
            // switched on itself but sits under a hidden parent still blocks the guide.
            if (button == null || !button.activeSelf || !button.activeInHierarchy)
            {
                return false;
            }


            return true;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour mainButtonGUIBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            GameObject button = mainButtonGUIBehaviour.GetModuleButton("Task");
            //如果不允许说明主动展示的逻辑错误了
            OlympusDebug.Assert(button != null);

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, button, GuideDirection.Down, Vector3.zero, "点击任务", true);
        }
        

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {

            if (guiPanel != GUIPanel.Task)
            {
                return;
            }

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Task"))
            {
                return;
            }


            // Task panel openings that happen while this guide is not in progress, such as before
            // the hint was shown, are ignored rather than finishing it.
            if (currentGuideState != GuideState.InGuide)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
