/*
 * Hosts the sanctuary round formation panel inside a modal GUI. Awake finds or adds the panel
 * component on the BaseFormationPanel child, and Init, Refresh, Hide and Dispose are forwarded to
 * it. SetRound only stores the round; Init hands it to the panel before the base Init runs, so
 * SetRound must come first.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SanctuaryFormationPanelGUIBehaviour : ModalGUIBehaviour
    {
        private SanctuaryFormationPanel sanctuaryFormationPanel;

        private int round;

        /// <summary>
        /// Reads the panel's CurrentRound rather than the stored round field, so it reflects
        /// SetRound only after Init has run.
        /// </summary>
        public int Round
        {
            get { return sanctuaryFormationPanel.CurrentRound; }
        }

        protected void Awake()
        {
            GameObject gameObject = transform.FindChild("BaseFormationPanel").gameObject;
            sanctuaryFormationPanel = gameObject.GetComponent<SanctuaryFormationPanel>();
            if (sanctuaryFormationPanel == null)
            {
                sanctuaryFormationPanel = gameObject.AddComponent<SanctuaryFormationPanel>();
            }
        }

        public override void Init()
        {
            sanctuaryFormationPanel.Init(round);
            base.Init();
        }

        public void SetRound(int round)
        {
            this.round = round;
        }


        public override void Refresh()
        {
            base.Refresh();
            sanctuaryFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
            sanctuaryFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
            sanctuaryFormationPanel.Dispose();
        }

    }


}
