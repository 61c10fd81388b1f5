/*
 * Inside the open SynthesizeDemonSoul panel, highlights the entry stored under "Node5". When that
 * highlight finishes, it turns on the panel's box guide and ends this guide. The structure matches
 * the Node_Three guide: canDisplayNewbieGuide checks the module, that the panel is active, that it
 * can be opened, that it has a numbers-root label, and that no grow effect is playing.
 * displayNewbieGuide subscribes to the panel's GUINewbieGuide finish event, and OnDisable
 * unsubscribes from it.
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_DemonSoul_Node_Two : NewbieGuide
    {
        public Guide_Click_DemonSoul_Node_Two()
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
            // The panel is fetched fresh so the cleanup needs no cached state; a missing panel or
            // component leaves nothing to remove.
            SynthesizeDemonSoulPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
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
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("DemonSoul"))
            {
                return false;
            }

            SynthesizeDemonSoulPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
            if (panel == null || !panel.gameObject.activeSelf)
            {
                return false;
            }

            // The panel must report that it can be opened.
            if (!panel.CanOpenSynthesizeDemonSoul())
            {
                return false;
            }

            // The panel must report a UILabel under its numbers root.
            if (!panel.IsNumbersRootHasUILabel())
            {
                return false;
            }

            // The guide waits while the grow effect plays, which keeps this hint from appearing
            // during it.
            if (panel.IsPlayingGrowEffect())
            {
                return false;
            }

            return true;
        }

        protected override void displayNewbieGuide()
        {
            // No null checks here, because canDisplayNewbieGuide has just proved the panel exists
            // and is active.
            SynthesizeDemonSoulPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
            GUINewbieGuide guide = panel.gameObject.GetComponent<GUINewbieGuide>();
            if (guide == null)
            {
                // The component is added only when absent, so guides on this panel reuse one
                // instance.
                guide = panel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObjectRef panelRef = panel.gameObject.GetComponent<GameObjectRef>();
            // The node is found under the "Node5" key of the panel's GameObjectRef.
            GameObject targetButton = panelRef["Node5"];
            guide.AddGuideTarget(this.ID, targetButton, GuideDirection.Right, Vector3.zero, "点击培养");
            // OnDisable removes this subscription.
            guide.OnGUIGuideFinished += new Action(handleOnGuideFinished);
            guide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            // The event can reach this guide after it is disabled; the check stops it from
            // finishing then.
            if (!this.enabled)
            {
                return;
            }

            SynthesizeDemonSoulPanelGUIBehaviour panel = GUIResource.GetGUIBehaviour(GUIPanel.SynthesizeDemonSoul) as SynthesizeDemonSoulPanelGUIBehaviour;
            // The box guide is switched on before this guide ends.
            panel.ShowBoxGuide(true);
            finishNewbieGuide();
        }
    }
}
