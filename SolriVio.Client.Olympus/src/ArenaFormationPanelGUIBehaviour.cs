/*
 * Modal wrapper that finds or adds an ArenaFormationPanel on its "BaseFormationPanel" child and
 * forwards each lifecycle call to it, with Init running the panel before the base and the other
 * calls running the base first.
 */
using UnityEngine;
using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
    public class ArenaFormationPanelGUIBehaviour : ModalGUIBehaviour
    {

        private ArenaFormationPanel arenaFormationPanel;

        protected void Awake()
        {
            // FindChild returns null if the child is missing, which makes .gameObject throw here.
            GameObject go = transform.FindChild("BaseFormationPanel").gameObject;
            arenaFormationPanel = go.GetComponent<ArenaFormationPanel>();
            if (arenaFormationPanel == null)
                arenaFormationPanel = go.AddComponent<ArenaFormationPanel>();
        }

        public override void Init()
        {
            arenaFormationPanel.Init();
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();
            arenaFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();
            arenaFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();
            arenaFormationPanel.Dispose();
        }
    }
}
