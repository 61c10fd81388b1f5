/*
 * Points at the first cage on the Slave panel through a GUINewbieGuide component on that panel. It
 * finishes when that component reports the guide finished while this behaviour is still enabled.
 * canDisplayNewbieGuide needs only three things: the "Slave" module is unlocked, the Slave panel
 * is active, and GetFirstCage returns an object.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Slave_Cage : NewbieGuide
    {
        public Guide_Click_Slave_Cage()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Detaches the finish handler from the panel's component; if the panel or component
            // was never created there is nothing to detach.
            SlavePanelGUIBehaviour slavePanel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            if (slavePanel != null) {
                GUINewbieGuide guiGuide = slavePanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null) {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("Slave")) {
                return false;
            }
            SlavePanelGUIBehaviour slavePanel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            if (slavePanel == null || !slavePanel.gameObject.activeSelf) {
                return false;
            }
            // GetFirstCage is called again in displayNewbieGuide, which depends on this check
            // having passed.
            if (slavePanel.GetFirstCage() == null) {
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            SlavePanelGUIBehaviour slavePanel = GUIResource.GetGUIBehaviour(GUIPanel.Slave) as SlavePanelGUIBehaviour;
            GUINewbieGuide guiGuide = slavePanel.gameObject.GetComponent<GUINewbieGuide>();
            if (guiGuide == null) {
                // Added on first display and reused after that through GetComponent.
                guiGuide = slavePanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObject goCage = slavePanel.GetFirstCage();
            // The pointer opens down and to the right of the cage, with no offset.
            guiGuide.AddGuideTarget(ID, goCage, GuideDirection.DownRight, Vector3.zero, "点击开始抓捕奴隶");
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        private void handleOnGuideFinished()
        {
            if (!this.enabled) {
                // 引导已经被5秒自动结束, 或者切换上下线等情况下被强制结束...
                return;
            }
            finishNewbieGuide();
        }
    }
}
