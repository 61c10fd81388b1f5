/*
 * Drives one newbie-guide prompt that points at the "Pet" function button on the MainButton panel.
 * canDisplayNewbieGuide allows the prompt only when the module is unlocked, no stage switch is
 * running, the TaskComplete and Dialog panels exist but are hidden, the MainButton panel and its
 * button are visible, and the character has a pet it can conjure. displayNewbieGuide shows the
 * pointer. If the button bar is folded, it starts the unfold and hides the pointer until
 * OnEntirelyUnfold fires. The guide finishes when the Pet panel appears while the guide is in the
 * InGuide state, and OnEnable and OnDisable pair up the subscriptions.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Pet_Conjure : NewbieGuide
    {
        public Guide_Click_Pet_Conjure()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribed here and removed in OnDisable, so panel-appearance events reach the guide
            // only while it is enabled.
            NewbieGuideMonitor.Instance.GUIPanelAppeared += handleGUIPanelAppeared;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            NewbieGuideMonitor.Instance.GUIPanelAppeared -= handleGUIPanelAppeared;
            // The unfold handler is attached in displayNewbieGuide only when the bar was folded,
            // so it is removed here for that case; removing a handler that was never added is a
            // no-op for a C# event.
            MainButtonGUIBehaviour mb = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (mb != null) {
                mb.OnEntirelyUnfold -= handleOnEntirelyUnflod;
            }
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
            Character character = GameWorld.Instance.CurrentCharacter;
            if (!character.HasCanConjurePet()) {
                // 没有 能召唤的 英雄
                return false;
            }
            // 任务面板已打开
            GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // A null lookup also blocks the prompt, so the TaskComplete panel must already exist
            // and be hidden.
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
            // Returns false while the MainButton panel reports the "Pet" unlock animation playing,
            // so the pointer waits for it to end.
            if (mainButtonGUIBehaviour.IsPlayingModuleUnlock("Pet")) {
                return false;
            }
            GameObject petFunction = mainButtonGUIBehaviour.GetFunctionButton("Pet");
            // A missing button and an inactive one both block the prompt.
            if (petFunction == null || !petFunction.activeSelf) {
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
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(ID, go, GuideDirection.Up, Vector3.zero, "亲现在可以召唤新英雄啦", true);
            // The gate above does not require an unfolded bar, so the bar may still be folded
            // here; the code starts the unfold, hides the pointer, and lets handleOnEntirelyUnflod
            // show it again once unfolding completes.
            if (!mainButtonBehaviour.IsEntirelyUnfold) {
                mainButtonBehaviour.PlayUnfoldAnim();
                NewbieGuideDisplayer.Instance.ShowGuideGo(false);
                mainButtonBehaviour.OnEntirelyUnfold += handleOnEntirelyUnflod;
            }
        }

        /// <summary>
        /// Restores the pointer hidden in displayNewbieGuide; it stays subscribed until OnDisable
        /// removes it.
        /// </summary>
        private void handleOnEntirelyUnflod()
        {
            NewbieGuideDisplayer.Instance.ShowGuideGo(true);
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            if (guiPanel != GUIPanel.Pet) {
                return;
            }
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Pet")) {
                return;
            }
            // Only a guide that is currently showing is finished, so opening the Pet panel before
            // the prompt appears does not complete it.
            if (currentGuideState != GuideState.InGuide) {
                return;
            }
            finishNewbieGuide();
        }
    }
}
