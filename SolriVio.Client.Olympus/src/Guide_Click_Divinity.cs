/*
 * Highlights the Divinity button on the main button panel and ends when the Divinity panel
 * appears. This can happen in any stage that is not switching, because no town check is made.
 * OnEnable and OnDisable add and remove a GUIPanelAppeared handler on NewbieGuideMonitor.
 * canDisplayNewbieGuide requires the unlocked module, closed TaskComplete and Dialog panels, and a
 * visible, fully unfolded main button menu with no Divinity unlock animation. It also requires an
 * active Divinity button.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Divinity : NewbieGuide
    {
        public Guide_Click_Divinity()
            : base()
        {
            
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The new delegate passed to -= in OnDisable still removes this handler, because
            // delegates for the same method and target compare equal.
            NewbieGuideMonitor.Instance.GUIPanelAppeared += new Action<GUIPanel>(handleGUIPanelAppeared);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            NewbieGuideMonitor.Instance.GUIPanelAppeared -= new Action<GUIPanel>(handleGUIPanelAppeared);
        }

        protected override bool canDisplayNewbieGuide()
        {
            // 是否开放了神座
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Divinity"))
            {
                return false;
            }

            // The guide is held back during a stage switch instead of being tied to one stage.
            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            // TaskComplete Panel需要关闭
            GUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // The guide is blocked whether the TaskComplete panel is open or missing; the Dialog
            // check below uses the same rule.
            if (panel == null || panel.gameObject.activeSelf)
            {
                return false;
            }

            // Dialog Panel需要关闭
            panel = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
            if (panel == null || panel.gameObject.activeSelf)
            {
                return false;
            }

            //菜单需要完全展开
            MainButtonGUIBehaviour mainButtonPanel = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if (!mainButtonPanel.gameObject.activeSelf)
            {
                return false;
            }
            // The menu must be fully unfolded; a partly folded menu may hide the button the hint
            // would point at.
            if (!mainButtonPanel.IsEntirelyUnfold)
            {
                return false;
            }
            if (mainButtonPanel.IsPlayingModuleUnlock("Divinity"))
            {
                return false;
            }
            GameObject divinityButton = mainButtonPanel.GetFunctionButton("Divinity");
            // A null or inactive button also blocks the guide. This lets displayNewbieGuide assume
            // the button exists.
            if (divinityButton == null || !divinityButton.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            // This repeats the lookup from canDisplayNewbieGuide instead of storing the button
            // between the two calls.
            MainButtonGUIBehaviour mainButtonPanel = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            GameObject divinityButton = mainButtonPanel.GetFunctionButton("Divinity");
            OlympusDebug.Assert(divinityButton != null);
            // The hint is placed to the left of the button with no offset.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(this.ID, divinityButton, GuideDirection.Left, Vector3.zero, "点击星座");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // Only the Divinity panel's appearance ends the guide, whether or not the highlighted
            // button was used.
            if(GUIPanel.Divinity != guiPanel)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
