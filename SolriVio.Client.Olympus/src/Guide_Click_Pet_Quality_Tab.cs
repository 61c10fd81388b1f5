/*
 * Points at the Quality tab inside the Pet panel through a GUINewbieGuide component attached to
 * that panel, rather than through NewbieGuideDisplayer. canDisplayNewbieGuide requires the
 * "HallowPower" module to be unlocked and the Pet panel to be active with a tab other than Quality
 * selected. The character must be able to install items, and no pet upgrade or conjure may be in
 * progress. The guide finishes when the panel's component raises OnGUIGuideFinished while this
 * behaviour is still enabled.
 */
using UnityEngine;

using SolriVio.Message;

namespace SolriVio.Client.Olympus
{
    public class Guide_Click_Pet_Quality_Tab : NewbieGuide
    {
        public Guide_Click_Pet_Quality_Tab()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The finish handler is attached to a component on the Pet panel rather than to this
            // guide, so it is detached here; a null panel or component leaves nothing to detach.
            PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (petPanel != null) {
                GUINewbieGuide guiGuide = petPanel.gameObject.GetComponent<GUINewbieGuide>();
                if (guiGuide != null) {
                    guiGuide.OnGUIGuideFinished -= handleOnGuideFinished;
                }
            }
        }

        protected override bool canDisplayNewbieGuide()
        {
            if (!ModuleUnlockCore.Instance.IsModuleUnlocked("HallowPower")) {
                return false;
            }
            PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            if (petPanel == null || !petPanel.gameObject.activeSelf) {
                return false;
            }
            // When the Quality tab is already selected there is nothing left to point at, so no
            // prompt appears.
            if (petPanel.CurrentPetListSouce == PetPanelGUIBehaviour.PetPanelTab.Quality) {
                return false;
            }
            Character character = GameWorld.Instance.CurrentCharacter;
            if (!character.CanInstallItemForSelfOrPet) {
                return false;
            }
            if (petPanel.IsUpgradeOrConjurePet()) {
                // 正在 升级/召唤 英雄, 注意屏蔽引导
                return false;
            }
            return true;
        }

        protected override void displayNewbieGuide()
        {
            PetPanelGUIBehaviour petPanel = GUIResource.GetGUIBehaviour(GUIPanel.Pet) as PetPanelGUIBehaviour;
            GUINewbieGuide guiGuide = petPanel.gameObject.GetComponent<GUINewbieGuide>();
            // The component is added on first display and found by GetComponent afterwards, so the
            // panel carries one shared instance.
            if (guiGuide == null) {
                guiGuide = petPanel.gameObject.AddComponent<GUINewbieGuide>();
            }

            GameObject toggle = petPanel.GetButtonQualityStatic();
            // The pointer opens to the left of the Quality toggle that the panel returns.
            guiGuide.AddGuideTarget(ID, toggle, GuideDirection.Left, Vector3.zero, "点击神力");
            guiGuide.OnGUIGuideFinished += handleOnGuideFinished;
            guiGuide.StartGuide();
        }

        /// <summary>
        /// Runs from the panel component's event, not from NewbieGuideMonitor.
        /// </summary>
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
