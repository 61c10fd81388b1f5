/*
 * Directs the player to the gem conjure button on the conjure panel and completes when the panel's
 * GUINewbieGuide reports the guide finished. Display needs the Conjure module to be unlocked, the
 * conjure panel loaded and active, and the panel's own CanShowGuideClickGemConjure check to pass.
 * The finished handler is attached in displayNewbieGuide and detached in OnDisable. The
 * GUINewbieGuide component is found or added on the panel, so other guides on that panel can use
 * the same component.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Gem_Conjure : NewbieGuide
    {
        //--------------------------------------------------------
        // 构造函数
        //--------------------------------------------------------
        public Guide_Click_Gem_Conjure() : base()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();       
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The panel is fetched again instead of cached; a missing panel or component leaves no
            // subscription to remove.
            ConjurePanelGUIBehaviour conjurePanelBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Conjure) as ConjurePanelGUIBehaviour;
            if (conjurePanelBehaviour != null)
            {
                GUINewbieGuide guuNewbieGuide = conjurePanelBehaviour.gameObject.GetComponent<GUINewbieGuide>();
                if (guuNewbieGuide != null)
                {
                    guuNewbieGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Conjure"))
            {
                return false;
            }

            ConjurePanelGUIBehaviour conjurePanelBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Conjure) as ConjurePanelGUIBehaviour;
            if (conjurePanelBehaviour == null || !conjurePanelBehaviour.gameObject.activeSelf)
            {
                return false;
            }

            // The remaining, panel-specific conditions are decided by the panel itself, so this
            // guide's rule set is split between here and ConjurePanelGUIBehaviour.
            if (!conjurePanelBehaviour.CanShowGuideClickGemConjure())
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            ConjurePanelGUIBehaviour conjurePanelBehaviour = GUIResource.GetGUIBehaviour(GUIPanel.Conjure) as ConjurePanelGUIBehaviour;

            GUINewbieGuide guiNewbieGuide = conjurePanelBehaviour.gameObject.GetComponent<GUINewbieGuide>();
            if (guiNewbieGuide == null)
            {
                // Added only when absent, so the panel never carries two GUINewbieGuide components
                // from this path.
                guiNewbieGuide = conjurePanelBehaviour.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef objRef = conjurePanelBehaviour.gameObject.GetComponent<GameObjectRef>();
            GameObject gemConjureButton = objRef["Button_Gem_Conjure"];

            guiNewbieGuide.AddGuideTarget(ID, gemConjureButton, GuideDirection.Up, Vector3.zero, "【钻石召唤】能够召唤出更好的东西呦，戳它戳它");

            // Subscribed after the target is registered and before StartGuide, so the handler is
            // in place before the guide starts.
            guiNewbieGuide.OnGUIGuideFinished += handleOnGuideFinished;

            guiNewbieGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // Even if the event fires while the component is disabled, the guide does not
            // complete.
            if (!enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
