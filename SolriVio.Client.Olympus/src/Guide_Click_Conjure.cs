/*
 * Leads the player in the city town stage to the Conjure NPC and ends when the Conjure panel
 * appears, by whatever route it was opened. Completion does not hang on the highlight itself:
 * OnEnable subscribes to NewbieGuideMonitor's GUIPanelAppeared event and OnDisable removes it.
 * canDisplayNewbieGuide requires a fully initialised town stage and the unlocked module. It also
 * requires the TaskComplete and Dialog panels to be closed, and the main button panel to be
 * visible and not playing the Conjure unlock animation.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Conjure : NewbieGuide
    {
        public Guide_Click_Conjure()
            : base()
        {
            
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The handler is attached only while this guide is enabled. The new delegate passed to
            // -= in OnDisable still removes it, because delegates for the same method and target
            // compare equal.
            NewbieGuideMonitor.Instance.GUIPanelAppeared += new Action<GUIPanel>(handleGUIPanelAppeared);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            NewbieGuideMonitor.Instance.GUIPanelAppeared -= new Action<GUIPanel>(handleGUIPanelAppeared);
        }

        protected override bool canDisplayNewbieGuide()
        {
            // 城镇界面OK了，才能玩指引
            StageTag currentStageTag = GameStageManager.Instance.CurrentTag;
            // The tag is checked first, so any other stage returns before the cast below.
            if (currentStageTag != StageTag.CityTown)
            {
                return false;
            }
            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if (stage == null || !stage.InitOK)
            {
                return false;
            }

            // 是否开放了召唤神殿
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Conjure"))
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

            MainButtonGUIBehaviour mainButtonPanel = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            // There is no null check on mainButtonPanel, so the MainButton panel must be
            // registered whenever the town stage is ready.
            if (!mainButtonPanel.gameObject.activeSelf)
            {
                return false;
            }
            // The guide waits while the unlock animation for this module plays, so the hint is not
            // shown during it.
            if (mainButtonPanel.IsPlayingModuleUnlock("Conjure"))
            {
                return false;
            }


            return true;
        }

        protected override void displayNewbieGuide()
        {
            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            // These asserts restate what canDisplayNewbieGuide already checked.
            OlympusDebug.Assert(stage != null && stage.InitOK);
            CityTownSceneBehaviour sceneField = stage.Scene.GetComponent<CityTownSceneBehaviour>();
            // 靠近Npc
            sceneField.TryToStandInFrontOfNpc("Conjure");
            GameObject npc = sceneField.GetNPCByModuleName("Conjure");
            OlympusDebug.Assert(npc != null, "Npc for Conjure not found!");

            // The hint sits to the left of the NPC, and the (0, 250, 0) offset lifts it 250 units
            // on the Y axis.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(this.ID, npc, GuideDirection.Left, new Vector3(0, 250, 0), "看来贤者给的宝物生效了！现在就让我们招募英雄吧！", true);
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // Every other panel is ignored; only the Conjure panel's appearance ends this guide.
            if(GUIPanel.Conjure != guiPanel)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
