/*
 * Leads the player in the city town stage to the DemonSoul NPC and ends when the
 * SynthesizeDemonSoul panel appears, whatever opened it. OnEnable and OnDisable add and remove the
 * GUIPanelAppeared handler on NewbieGuideMonitor, so only an enabled guide reacts.
 * canDisplayNewbieGuide applies the same chain as the Conjure guide: an initialised town stage,
 * the unlocked module, closed TaskComplete and Dialog panels, and a visible main button panel with
 * no DemonSoul unlock animation running. As a last step, it also requires the SynthesizeDemonSoul
 * panel to report that it can be opened.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_DemonSoul : NewbieGuide
    {
        public Guide_Click_DemonSoul()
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
            // 城镇界面OK了，才能玩指引
            StageTag currentStageTag = GameStageManager.Instance.CurrentTag;
            // The tag is checked first, so any other stage returns before the cast.
            if (currentStageTag != StageTag.CityTown)
            {
                return false;
            }
            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if (stage == null || !stage.InitOK)
            {
                return false;
            }

            // 是否开放了聚魂之神
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("DemonSoul"))
            {
                return false;
            }

            // TaskComplete Panel需要关闭
            GUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // The guide waits if the TaskComplete panel is open or not registered at all; the
            // Dialog check below works the same way.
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

            //菜单有效
            MainButtonGUIBehaviour mainButtonPanel = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            // There is no null check on mainButtonPanel, so the MainButton panel must be
            // registered while in town.
            if (!mainButtonPanel.gameObject.activeSelf)
            {
                return false;
            }
            // The guide waits until the DemonSoul unlock animation on the main buttons has
            // finished.
            if (mainButtonPanel.IsPlayingModuleUnlock("DemonSoul"))
            {
                return false;
            }

            //可以打开聚魂之神界面
            SynthesizeDemonSoulPanelGUIBehaviour synthesizeDemonSoulPanel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
            // The SynthesizeDemonSoul panel is used without a null check, so its behaviour must be
            // registered even while the panel is closed. If it reports it cannot be opened, the
            // NPC hint is held back.
            if (!synthesizeDemonSoulPanel.CanOpenSynthesizeDemonSoul())
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            // This assert repeats the stage check from canDisplayNewbieGuide, which
            // displayNewbieGuide relies on having passed.
            OlympusDebug.Assert(stage != null && stage.InitOK);
            CityTownSceneBehaviour sceneField = stage.Scene.GetComponent<CityTownSceneBehaviour>();
            // 靠近Npc
            sceneField.TryToStandInFrontOfNpc("DemonSoul");
            GameObject npc = sceneField.GetNPCByModuleName("DemonSoul");
            OlympusDebug.Assert(npc != null, "Npc for DemonSoul not found!");

            // The hint sits left of the NPC, lifted 250 units on the Y axis, the same placement as
            // the Conjure NPC guide.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide(this.ID, npc, GuideDirection.Left, new Vector3(0, 250, 0), "点击聚魂之神", true);
        }

        private void handleGUIPanelAppeared(GUIPanel guiPanel)
        {
            // Only the SynthesizeDemonSoul panel's appearance counts; every other panel is
            // ignored.
            if(GUIPanel.SynthesizeDemonSoul != guiPanel)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
