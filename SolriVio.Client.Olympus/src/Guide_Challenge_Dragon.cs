/*
 * Points at the challenge button of the dragon treasure panel once the Dragon module is unlocked,
 * no stage switch is under way, and both the panel and the button are active. The guide completes
 * when the panel's GUINewbieGuide reports it finished. displayNewbieGuide reuses or adds that
 * component on the panel, registers the button under this guide's ID and subscribes
 * handleOnGuideFinished. OnDisable unsubscribes from the same component when it still exists.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Challenge_Dragon : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Challenge_Dragon()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The null checks cover a panel or guide component that is already gone when this
            // component is disabled.
            DragonTreasurePanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.DragonTreasure) as DragonTreasurePanelGUIBehaviour;
            if (guiBehaviour != null)
            {
                GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guide != null)
                {
                    guide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        /******************************** Virtual Methods ********************************/

        protected override bool canDisplayNewbieGuide()
        {
            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Dragon") )
            {
                return false;
            }

            if( GameStageManager.Instance.IsSwitchingStage() )
            {
                return false;
            }

            DragonTreasurePanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.DragonTreasure) as DragonTreasurePanelGUIBehaviour;
            if( guiBehaviour == null || !guiBehaviour.gameObject.activeSelf )
            {
                return false;
            }

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject iconChallenge = goRef["Button_Challenge"];
            // Both flags are checked. activeSelf is the button's own setting, while
            // activeInHierarchy is also false when any parent is inactive, so a button hidden by a
            // parent also blocks the guide.
            if (!iconChallenge.activeSelf || !iconChallenge.activeInHierarchy)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            DragonTreasurePanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.DragonTreasure) as DragonTreasurePanelGUIBehaviour;

            GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guide == null)
            {
                guide = guiBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject guideTarget = goRef["Button_Challenge"];
            guide.AddGuideTarget( ID, guideTarget, GuideDirection.DownLeft, Vector3.zero, "别怕！他们只是看起来个头大而已！" );
            guide.OnGUIGuideFinished += handleOnGuideFinished;
            guide.StartGuide();
        }

        /******************************** Event Handlers ********************************/

        void handleOnGuideFinished()
        {
            // Ignores a finished event that arrives while this component is disabled, so the guide
            // is not completed from a disabled state.
            if( !this.enabled )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
