/*
 * Points at the combat background button of the god trial panel once the GodTrial module is
 * unlocked, no stage switch is in progress and the panel is active. The guide completes when the
 * panel's GUINewbieGuide reports it finished. displayNewbieGuide reuses or creates the guide
 * component on the panel and subscribes handleOnGuideFinished, and OnDisable finds the same
 * component again to unsubscribe.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Challenge_GodTrial : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Challenge_GodTrial()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The null checks allow for the panel or its guide component already being gone.
            GodTrialPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.GodTrial) as GodTrialPanelGUIBehaviour;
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
            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("GodTrial") )
            {
                return false;
            }

            if( GameStageManager.Instance.IsSwitchingStage() )
            {
                return false;
            }

            GodTrialPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.GodTrial) as GodTrialPanelGUIBehaviour;
            // Only the panel's own activeSelf flag is checked here. Unlike the dragon challenge
            // guide, the target button's activity is not tested.
            if( guiBehaviour == null || !guiBehaviour.gameObject.activeSelf )
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            GodTrialPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.GodTrial) as GodTrialPanelGUIBehaviour;

            GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if( guide == null )
            {
                guide = guiBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            // The target comes from the panel's GameObjectRef by name, so renaming that entry
            // means changing this key too.
            GameObject guideTarget = goRef["Button_Combat_Background"];
            guide.AddGuideTarget( ID, guideTarget, GuideDirection.UpRight, Vector3.zero, "戳这里开启试炼" );
            guide.OnGUIGuideFinished += handleOnGuideFinished;
            guide.StartGuide();
        }

        /******************************** Event Handlers ********************************/

        void handleOnGuideFinished()
        {
            // A finished event received while disabled is dropped.
            if( !this.enabled )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
