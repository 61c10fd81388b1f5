/*
 * Leads the player in the city town to the NPC for the GodTrial module and completes when the
 * Adventure panel appears. Before showing, it needs an initialised city stage, the GodTrial module
 * unlocked, no stage switch, loaded but hidden task-complete and dialog panels, and an active main
 * button panel that is not playing the GodTrial unlock. displayNewbieGuide marks the NPC through
 * NewbieGuideDisplayer. The panel-appeared subscription is added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Adventure_GodTrial : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Adventure_GodTrial()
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

            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial") )
            {
                return false;
            }

            if( GameStageManager.Instance.IsSwitchingStage() )
            {
                return false;
            }

            GUIBehaviour taskComplete = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // Because a null panel returns false, the task-complete panel must be loaded and
            // hidden; the dialog check below works the same way.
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
            // Waits until the main button panel has finished playing the GodTrial unlock.
            if( mainButtonGUI.IsPlayingModuleUnlock("GodTrial") )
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

            GameObject npc = sceneBehaviour.GetNPCByModuleName("GodTrial");
            OlympusDebug.Assert( npc != null, "Npc for GodTrial not found!" );

            // Uses an offset of (0, 200, 0), so only the y position of the anchor moves. The
            // prompt text is the same as in the expedition and titan entry guides.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide( ID, npc, GuideDirection.Up, 
                new Vector3(0.0f, 200.0f, 0.0f), "戳这里进入试炼之门" );
        }

        /******************************** Event Handlers ********************************/

        void handleGUIPanelAppeared( GUIPanel guiPanel )
        {
            // Panels other than Adventure are ignored. Adventure opened by any route completes
            // this guide.
            if( guiPanel != GUIPanel.Adventure )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
