/*
 * Points the player at the common conjure button inside the Conjure panel, which must already be
 * open, and ends the guide when that in-panel highlight reports it is done. canDisplayNewbieGuide
 * requires the Conjure module to be unlocked and the panel to be active. displayNewbieGuide then
 * attaches or reuses a GUINewbieGuide component on the panel, registers the button as a target and
 * subscribes to the component's finish event. OnDisable removes that subscription.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Common_Conjure : NewbieGuide
    {
        public Guide_Click_Common_Conjure()
            : base()
        {
            
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The panel is looked up again rather than cached, so this runs even if
            // displayNewbieGuide never did; both null checks turn it into a no-op in that case.
            ConjurePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Conjure) as ConjurePanelGUIBehaviour;
            if (panel != null)
            {
                GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
                if (guide != null)
                {
                    guide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Conjure"))
            {
                return false;
            }

            ConjurePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Conjure) as ConjurePanelGUIBehaviour;
            if (panel == null || !panel.gameObject.activeSelf)
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            // No null checks here: this relies on canDisplayNewbieGuide having just returned true,
            // which proved the panel exists and is active.
            ConjurePanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.Conjure) as ConjurePanelGUIBehaviour;
            GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
            // The GUINewbieGuide component lives on the panel object. It is created on first use
            // and reused by later calls.
            if (guide == null)
            {
                guide = panel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef panelRef = panel.gameObject.GetComponent<GameObjectRef>();
            // The button is found by its key in the panel's GameObjectRef, so renaming that entry
            // breaks this lookup.
            GameObject targetButton = panelRef["Button_Common_Conjure"];
            guide.AddGuideTarget(this.ID, targetButton, GuideDirection.Down, Vector3.zero, "这个大按钮就是【金币召唤】啦！戳一下看看");
            // This subscription must be removed again in OnDisable, which finds the same component
            // on the same panel.
            guide.OnGUIGuideFinished += new Action(handleOnGuideFinished);
            guide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // The finish event belongs to the panel's component, so it can still arrive after this
            // guide was disabled; this check keeps a disabled guide from finishing.
            if (!this.enabled)
            {
                return;
            }

            finishNewbieGuide();
        }
    }
}
