/*
 * Guides the player in the city town toward the NPC that opens the Dragon module, and completes
 * when the Adventure panel appears. canDisplayNewbieGuide waits for an initialised city stage, an
 * unlocked module, no stage switch, hidden task-complete and dialog panels, an active main button
 * panel, and no Dragon unlock playing on that panel. displayNewbieGuide then marks the NPC with an
 * upward guide. OnEnable and OnDisable pair the subscription to the monitor's panel-appeared
 * event.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Adventure_Dragon : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Adventure_Dragon()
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

        /******************************** Virtual Methods ********************************/

        protected override bool canDisplayNewbieGuide()
        {
            StageTag tag = GameStageManager.Instance.CurrentTag;
            if (tag != StageTag.CityTown)
            {
                return false;
            }

            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if (stage == null || !stage.InitOK)
            {
                return false;
            }

            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon") )
            {
                return false;
            }

            if( GameStageManager.Instance.IsSwitchingStage() )
            {
                return false;
            }

            GUIBehaviour taskComplete = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // A null result also returns false, so the task-complete panel must exist and be
            // hidden. The same rule applies to the dialog check below.
            if( taskComplete == null || taskComplete.gameObject.activeSelf )
            {
                return false;
            }

            GUIBehaviour dialog = GUIResource.GetGUIBehaviour(GUIPanel.Dialog);
            if( dialog == null || dialog.gameObject.activeSelf )
            {
                return false;
            }

            MainButtonGUIBehaviour mainButtonGUI = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if( !mainButtonGUI.gameObject.activeSelf )
            {
                return false;
            }
            // Keeps the guide from showing while the main button panel is still playing this
            // module's unlock.
            if( mainButtonGUI.IsPlayingModuleUnlock("Dragon") )
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            CityTownStage cityStage = GameStageManager.Instance.CurrentStage as CityTownStage;
            OlympusDebug.Assert( cityStage != null && cityStage.InitOK );
            CityTownSceneBehaviour sceneBehaviour = cityStage.Scene.GetComponent<CityTownSceneBehaviour>();
            GameObject npc = sceneBehaviour.GetNPCByModuleName("Dragon");
            OlympusDebug.Assert( npc != null, "Npc for Dragon not found!" );

            // The offset vector is (0, 200, 0), which moves the guide anchor along y only. The
            // guides on panel buttons use a zero offset instead.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide( ID, npc, GuideDirection.Up, 
                new Vector3(0.0f, 200.0f, 0.0f), "入口在这儿！" );
        }

        /******************************** Event Handlers ********************************/

        void handleGUIPanelAppeared( GUIPanel guiPanel )
        {
            // Any panel other than Adventure is ignored. Opening Adventure by any route finishes
            // this guide, not only by tapping the NPC.
            if( guiPanel != GUIPanel.Adventure )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
