/*
 * Directs the player to the auto task button on the main button panel in the city town after the
 * Conjure module is unlocked and the character owns at least two pets matching the configured
 * first common or first gem conjure hero. The guide also needs an initialised city stage, hidden
 * task-complete and dialog panels, and an active main button panel. It runs through a
 * GUINewbieGuide on the main button panel, subscribed in displayNewbieGuide and unsubscribed in
 * OnDisable, and finishes when that component reports the guide done.
 */
using SolriVio.Client;
using SolriVio.Client.Config;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Auto_Mission : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Auto_Mission()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            MainButtonGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;
            if( guiBehaviour != null )
            {
                GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if( guide != null )
                {
                    guide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        /******************************** Virtual Methods ********************************/

        protected override bool canDisplayNewbieGuide()
        {
            StageTag tag = GameStageManager.Instance.CurrentTag;
            if( tag != StageTag.CityTown )
            {
                return false;
            }

            CityTownStage stage = GameStageManager.Instance.CurrentStage as CityTownStage;
            if( stage == null || !stage.InitOK )
            {
                return false;
            }

            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Conjure") )
            {
                return false;
            }

            GUIBehaviour taskComplete = GUIResource.GetGUIBehaviour(GUIPanel.TaskComplete);
            // A missing task-complete or dialog panel blocks the guide just like a visible one,
            // since null returns false.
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

            //新召唤出最低数量的武将才触发
            Character currentChar = GameWorld.Instance.CurrentCharacter;
            if( currentChar == null )
            {
                return false;
            }
            // Fewer than two pets cannot meet the count below, so the loop is skipped.
            if( currentChar.Pets.Length < 2 )
            {
                return false;
            }
            Conjure config = ConjureCore.Instance.ConjureConfig;

            int newCharactorCount = 0;
            foreach( Pet monster in currentChar.Pets )
            {
                // Each pet is counted at most once, even when both config IDs are equal, and two
                // pets with the same matching ID count twice. Example: pets A, B and C, where A is
                // the common output and B the gem output, give a count of 2 and the guide can
                // show; pets A and C give 1 and it cannot.
                if( monster.ID == config.FirstCommonConjureOutputHero || monster.ID == config.FirstGemConjureOutputHero )
                {
                    newCharactorCount++;
                }
            }
            if( newCharactorCount < 2 )
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            MainButtonGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.MainButton) as MainButtonGUIBehaviour;

            GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if( guide == null )
            {
                guide = guiBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            // UnityEngine types are written fully qualified because this file does not import
            // UnityEngine.
            UnityEngine.GameObject iconAutoTask = goRef["Button_AutoTask"];
            guide.AddGuideTarget( ID, iconAutoTask, GuideDirection.Down, UnityEngine.Vector3.zero, "带上新伙伴跟我来！" );
            guide.OnGUIGuideFinished += handleOnGuideFinished;
            guide.StartGuide();
        }

        /******************************** Event Handlers ********************************/

        void handleOnGuideFinished()
        {
            // The finished event is ignored while the guide is disabled.
            if( !this.enabled )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
