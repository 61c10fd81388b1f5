/*
 * Highlights the StrengthenEquipment button on the main button panel and ends when the Equipment
 * panel appears while that module is unlocked. OnEnable and OnDisable add and remove a
 * GUIPanelAppeared handler on NewbieGuideMonitor. canDisplayNewbieGuide requires the unlocked
 * module and no stage switch in progress. It also requires closed TaskComplete and Dialog panels,
 * and a visible, fully unfolded menu with no unlock animation for this module. The
 * StrengthenEquipment function button must be active.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Equipment_Strengthen : NewbieGuide
    {
        public Guide_Click_Equipment_Strengthen()
            : base()
        {
            
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The new delegate passed to -= in OnDisable removes this handler, because delegates
            // for the same method and target compare equal.
            NewbieGuideMonitor.Instance.GUIPanelAppeared += new Action<GUIPanel>(handleGUIPanelAppeared);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            NewbieGuideMonitor.Instance.GUIPanelAppeared -= new Action<GUIPanel>(handleGUIPanelAppeared);
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("StrengthenEquipment"))
            {
                return false;
            }

            // The guide waits while the stage is switching.
            if (GameStageManager.Instance.IsSwitchingStage())
            {
                return false;
            }

            // TaskComplete Panel需要关闭
            GUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // A missing TaskComplete panel blocks the guide just as an open one does; the Dialog
            // check below follows the same rule.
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
            // The menu must be fully unfolded before the button is pointed at.
            if (!mainButtonPanel.IsEntirelyUnfold)
            {
                return false;
            }
            if (mainButtonPanel.IsPlayingModuleUnlock("StrengthenEquipment"))
            {
                return false;
            }
            GameObject itemButton = mainButtonPanel.GetFunctionButton("StrengthenEquipment");
            // A null or inactive button blocks the guide, which lets displayNewbieGuide assert the
            // button exists.
            if (itemButton == null || !itemButton.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour mainButtonPanel = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            // The button is looked up again instead of being kept from canDisplayNewbieGuide.
            GameObject Button = mainButtonPanel.GetFunctionButton("StrengthenEquipment");
            OlympusDebug.Assert(Button != null);
            // The hint sits up and to the left of the button, with no offset.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(this.ID, Button, GuideDirection.UpLeft, Vector3.zero, "戳这里强化装备");
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // The Equipment panel only ends this guide once StrengthenEquipment is unlocked;
            // before that, the panel appearing leaves the guide running. The Upgrade guide watches
            // the same panel with its own module check.
            if(GUIPanel.Equipment != guiPanel || !ModuleUnlockCore.Instance.IsModuleUnlocked("StrengthenEquipment"))
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
