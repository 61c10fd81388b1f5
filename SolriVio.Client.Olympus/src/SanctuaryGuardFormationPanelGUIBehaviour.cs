/*
 * Hosts the sanctuary guard formation panel in a modal GUI. Awake locates or adds the panel on the
 * BaseFormationPanel child, and Refresh, Hide and Dispose are forwarded to it after the base call.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SanctuaryGuardFormationPanelGUIBehaviour : ModalGUIBehaviour
    {
        private SanctuaryGuardFormationPanel sanctuaryGuardFormationPanel;

        /// <summary>
        /// Set by Prepare. Init passes it to the panel's Prepare before the panel's Init, so
        /// Prepare must be called before Init for the right sanctuary to be edited.
        /// </summary>
        private int currentIndex;


        protected void Awake()
        {
            GameObject gameObject = transform.FindChild("BaseFormationPanel").gameObject;
            sanctuaryGuardFormationPanel = gameObject.GetComponent<SanctuaryGuardFormationPanel>();
            if (sanctuaryGuardFormationPanel == null)
            {
                sanctuaryGuardFormationPanel = gameObject.AddComponent<SanctuaryGuardFormationPanel>();
            }
        }

        public override void Init()
        {
            sanctuaryGuardFormationPanel.Prepare(currentIndex);
            sanctuaryGuardFormationPanel.Init();
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
            sanctuaryGuardFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
            sanctuaryGuardFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
            sanctuaryGuardFormationPanel.Dispose();
        }

        public void Prepare(int sanctuaryIndex)
        {
            currentIndex = sanctuaryIndex;
        }

    }


}
