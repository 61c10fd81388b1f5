/*
 * Shows a one-step tap guide on the capture button of the slave function panel once the Slave
 * module is unlocked and that panel is active, and completes the guide when the panel's guide
 * component reports it finished. displayNewbieGuide reuses or attaches a GUINewbieGuide on the
 * panel's GameObject, registers the target under this guide's ID and subscribes
 * handleOnGuideFinished. OnDisable removes that subscription from the same component, so the panel
 * lookup in both places has to resolve the same GameObject.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Capture_Slave : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Capture_Slave()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The panel or its guide component may no longer exist when this component is
            // disabled, so each lookup is null-checked before unsubscribing.
            SlaveFunctionPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.SlaveFunction) as SlaveFunctionPanelGUIBehaviour;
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
            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Slave") )
            {
                return false;
            }

            SlaveFunctionPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.SlaveFunction) as SlaveFunctionPanelGUIBehaviour;
            // activeSelf reads only the panel's own flag. A panel that is absent or hidden makes
            // the guide wait.
            if( guiBehaviour == null || !guiBehaviour.gameObject.activeSelf )
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            SlaveFunctionPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.SlaveFunction) as SlaveFunctionPanelGUIBehaviour;

            GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if( guide == null )
            {
                guide = guiBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject guideTarget = goRef["Button_Capture"];
            guide.AddGuideTarget( ID, guideTarget, GuideDirection.UpRight, Vector3.zero, "点击抓捕奴隶" );
            guide.OnGUIGuideFinished += handleOnGuideFinished;
            guide.StartGuide();
        }

        /******************************** Event Handlers ********************************/

        void handleOnGuideFinished()
        {
            // A finished event that reaches a disabled guide is ignored.
            if( !this.enabled )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
