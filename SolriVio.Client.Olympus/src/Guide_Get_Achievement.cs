/*
 * Leads the player, already on the Task panel, to claim a finished achievement: first the
 * achievement tab, then the panel's claim button. canDisplayNewbieGuide requires a current
 * character, the Task module unlocked, an active Task panel, and a claimable first sorted
 * achievement. displayNewbieGuide uses the GUINewbieGuide on the Task panel, which the Go To
 * Mission guide also fetches and reuses. The guide finishes when that component raises
 * OnGUIGuideFinished, and OnDisable detaches only this guide's handler.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    public class Guide_Get_Achievement : NewbieGuide
    {
        public Guide_Get_Achievement()
        {

        }
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            TaskPanelGUIBehaviour taskPanel = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;
            if (taskPanel != null)
            {
                GUINewbieGuide guiNewbieGuide = taskPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiNewbieGuide != null)
                {
                    guiNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }
       
      

        protected override bool canDisplayNewbieGuide()
        {
            Character currentCharacter = GameWorld.Instance.CurrentCharacter;
            if (currentCharacter == null)
            {
                return false;
            }

            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Task"))
            {
                return false;
            }

            // 必须要当前在TaskPanel上，才能完成认知引导
            TaskPanelGUIBehaviour taskPanel = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;
            if (taskPanel == null || taskPanel.gameObject.activeSelf == false)
            {
                return false;
            }

            // Only the first type in the sorted list decides; claimable achievements further down
            // do not trigger the guide.
            List<SolriVio.Base.AchievementTaskType> types = currentCharacter.GetSortAchievementTaskTypes();

            // This check comes before the indexer, which would throw KeyNotFoundException on a
            // missing key.
            if (!currentCharacter.Achievements.ContainsKey(types[0]))
            {
                return false;
            }

            AchievementInfo achievementInfo = currentCharacter.Achievements[types[0]];

            // Anything other than CanRecieve, such as an unfinished achievement, stops the guide.
            if (achievementInfo.CompleteType != SolriVio.Base.AchievementCompleteType.CanRecieve)
            {
                return false;
            }


            return true;
        }

        protected override void displayNewbieGuide()
        {
            TaskPanelGUIBehaviour taskPanel = GUIResource.GetGUIBehaviour(GUIPanel.Task) as TaskPanelGUIBehaviour;


            GUINewbieGuide guiNewbieGuide = taskPanel.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                guiNewbieGuide = taskPanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            // The tab is found by key in GameObjectRef, while the claim button comes from the
            // panel itself, and the tab target is added first.
            GameObjectRef gameObjectRef = taskPanel.GetComponent<GameObjectRef>();
            GameObject achievementButton = gameObjectRef["Button_Tab_Achievement"];
            GameObject achievementGetButton = taskPanel.GetAchievementButtonGet();
            guiNewbieGuide.AddGuideTarget(ID, achievementButton, GuideDirection.DownRight, Vector3.zero, "点击这里查看支线任务。");
            guiNewbieGuide.AddGuideTarget(ID, achievementGetButton, GuideDirection.Up, Vector3.zero, "领取奖励");
            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiNewbieGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!enabled)
            {
                return;
            }
            finishNewbieGuide();
        }
    }
}
