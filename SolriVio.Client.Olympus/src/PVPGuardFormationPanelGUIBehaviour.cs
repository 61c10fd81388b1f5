/*
 * Modal wrapper that finds the child named BaseFormationPanel, makes sure it carries a
 * PVPGuardFormationPanel, and forwards each lifecycle call to it. The panel is initialised before
 * the modal base, while refresh, hide and dispose run the base step first.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class PVPGuardFormationPanelGUIBehaviour : ModalGUIBehaviour
    {
        PVPGuardFormationPanel pvpGuardFormationPanel;

        protected void Awake()
        {
            GameObject goPanel = transform.FindChild("BaseFormationPanel").gameObject;
            pvpGuardFormationPanel = goPanel.GetComponent<PVPGuardFormationPanel>();
            if (pvpGuardFormationPanel == null)
            {
                pvpGuardFormationPanel = goPanel.AddComponent<PVPGuardFormationPanel>();
            }
        }

        public override void Init()
        {
            pvpGuardFormationPanel.Init();
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
            pvpGuardFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
            pvpGuardFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();

            pvpGuardFormationPanel.Dispose();
        }
    }
}
