/*
 * Directs the player in the city town to the NPC for the Titan module and completes the guide when
 * the Adventure panel appears. Display is allowed only on an initialised city stage with Titan
 * unlocked, no stage switch, the task-complete and dialog panels loaded but hidden, and the main
 * button panel active and not playing the Titan unlock. The NPC is marked via
 * NewbieGuideDisplayer, and OnEnable and OnDisable pair the monitor's panel-appeared subscription.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Adventure_Titan : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Adventure_Titan()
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

            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Titan") )
            {
                return false;
            }

            if( GameStageManager.Instance.IsSwitchingStage() )
            {
                return false;
            }

            GUIBehaviour taskComplete = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // A missing task-complete panel blocks the guide just as a visible one does, and the
            // dialog check repeats that rule.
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
            // Holds the guide back while the Titan unlock is still playing on the main button
            // panel.
            if( mainButtonGUI.IsPlayingModuleUnlock("Titan") )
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

            GameObject npc = sceneBehaviour.GetNPCByModuleName("Titan");
            OlympusDebug.Assert( npc != null, "Npc for Titan not found!" );

            // The anchor offset is (0, 200, 0), on y only. The prompt text matches the expedition
            // and god trial entry guides.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide( ID, npc, GuideDirection.Up, 
                new Vector3(0.0f, 200.0f, 0.0f), "戳这里进入试炼之门" );
        }

        /******************************** Event Handlers ********************************/

        void handleGUIPanelAppeared( GUIPanel guiPanel )
        {
            // Only the Adventure panel finishes this guide, whatever route opened it.
            if( guiPanel != GUIPanel.Adventure )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
