/*
 * Prompts the player to open the Task panel when the top-sorted achievement is ready to claim,
 * using the same main-menu Task button as the plain Task guide. canDisplayNewbieGuide adds a
 * current-character check and an achievement test to the panel and button conditions.
 * displayNewbieGuide anchors the hint to the Task button via NewbieGuideDisplayer. The guide
 * finishes through NewbieGuideMonitor's GUIPanelAppeared event once the Task panel opens while the
 * guide is in progress, and that subscription lasts from OnEnable to OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Task_Achievement : NewbieGuide
    {
        public Guide_Click_Task_Achievement()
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
            SolriVio.Client.Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            // Later steps read achievements from this character, so a missing character ends the
            // check before anything else.
            if (currentCharacter == null)
            {
                return false;
            }


            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Task"))
            {
                return false;
            }

			
			GUIBehaviour achievementPanel = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
			// Null counts as not ready, so the TaskComplete panel has to be loaded and hidden for
			// the check to continue.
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

            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Task"))
            {
                return false;
            }

            GameObject button = mainButtonGUIBehaviour.GetModuleButton("Task");
            // Both flags are checked because activeInHierarchy turns false under any inactive
            // parent, even when the button itself is active.
            if (button == null || !button.activeSelf || !button.activeInHierarchy)
            {
                return false;
            }

            // Only the first entry of the sorted list is examined; if that type is not claimable,
            // claimable types further down do not trigger the guide.
            List<SolriVio.Base.AchievementTaskType> types = currentCharacter.GetSortAchievementTaskTypes();

            // ContainsKey guards the indexer below, which would throw KeyNotFoundException for a
            // type with no entry.
            if (!currentCharacter.Achievements.ContainsKey(types[0]))
            {
                return false;
            }

            AchievementInfo achievementInfo = currentCharacter.Achievements[types[0]];

            // Only CanRecieve qualifies; unfinished or already rewarded achievements are
            // skipped.
            if (achievementInfo.CompleteType != SolriVio.Base.AchievementCompleteType.CanRecieve)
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

            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, button, GuideDirection.Down, Vector3.zero, "我们刚刚完成了一个支线任务，马上去领取奖励吧！", true);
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


            // Task panel openings are skipped when this guide is not the one currently running.
            if (currentGuideState != GuideState.InGuide)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
