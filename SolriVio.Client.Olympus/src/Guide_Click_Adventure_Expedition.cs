/*
 * Guides the player in the city town to the NPC tied to the Expedition module, and finishes once
 * the Adventure panel appears. The display check requires an initialised city stage, the module
 * unlocked, no stage switch, the task-complete and dialog panels present but hidden, and the main
 * button panel active and not playing the Expedition unlock. The guide is drawn through
 * NewbieGuideDisplayer, and the only event wiring is the panel-appeared subscription paired in
 * OnEnable and OnDisable.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Adventure_Expedition : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Adventure_Expedition()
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

            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Expedition") )
            {
                return false;
            }

            if( GameStageManager.Instance.IsSwitchingStage() )
            {
                return false;
            }

            GUIBehaviour taskComplete = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // Null counts as failure here, so the guide only shows when this panel is loaded and
            // inactive; the dialog check follows the same rule.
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
            // While the Expedition unlock is still playing on the main button panel, the guide
            // stays hidden.
            if( mainButtonGUI.IsPlayingModuleUnlock("Expedition") )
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

            GameObject npc = sceneBehaviour.GetNPCByModuleName("Expedition");
            OlympusDebug.Assert( npc != null, "Npc for Expedition not found!" );

            // The NPC is looked up by module name, and the offset (0, 200, 0) raises the anchor on
            // y. The prompt text is shared with the god trial and titan entry guides.
            NewbieGuideDisplayer.Instance.DisplayNewbieGuide( ID, npc, GuideDirection.Up, 
                new Vector3(0.0f, 200.0f, 0.0f), "戳这里进入试炼之门" );
        }

        /******************************** Event Handlers ********************************/

        void handleGUIPanelAppeared( GUIPanel guiPanel )
        {
            // Only the Adventure panel ends this guide. The other NPC entry guides also finish on
            // the same panel, so one appearance completes every one of them that is subscribed.
            if( guiPanel != GUIPanel.Adventure )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
