/*
 * Points at the arena button of the PVP panel once the Arena module is unlocked and that panel is
 * active, then completes the guide when the panel's GUINewbieGuide reports it finished.
 * displayNewbieGuide reuses or adds the component on the panel and subscribes
 * handleOnGuideFinished. OnDisable removes the handler from the same component if the panel and
 * component still exist.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Arena : NewbieGuide
    {
        /******************************** Framework Methods ********************************/

        public Guide_Click_Arena()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The null checks let OnDisable run after the PVP panel or its guide component is
            // gone.
            PVPPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.PVP) as PVPPanelGUIBehaviour;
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
            if( !ModuleUnlockCore.Instance.IsModuleUnlocked("Arena") )
            {
                return false;
            }

            // Only the base GUIBehaviour is needed for the visibility test, so no cast is made
            // here; displayNewbieGuide casts to PVPPanelGUIBehaviour.
            GUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.PVP);
            if( guiBehaviour == null || !guiBehaviour.gameObject.activeSelf )
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            PVPPanelGUIBehaviour guiBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.PVP) as PVPPanelGUIBehaviour;

            GUINewbieGuide guide = guiBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guide == null)
            {
                guide = guiBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef goRef = guiBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject guideTarget = goRef["Button_Arena"];
            guide.AddGuideTarget( ID, guideTarget, GuideDirection.Up, Vector3.zero, "戳这里开启众神之战" );
            guide.OnGUIGuideFinished += handleOnGuideFinished;
            guide.StartGuide();
        }

        /******************************** Event Handlers ********************************/

        void handleOnGuideFinished()
        {
            // Events received while the guide is disabled are ignored.
            if( !this.enabled )
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
