/*
 * Wraps a CombatFormationPanel, found on the child BaseFormationPanel, as a modal GUI. Callers
 * choose the combat kind through a Prepare method before Init. Init passes that kind and the
 * stored mission and step to the panel, runs the panel's Init and then the base Init. Refresh,
 * Hide and Dispose run the base first and then the panel, and the query methods forward to the
 * panel for outside callers.
 */
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    [ShowCharacterAttribute(true)]
    [ShowOtherCharacters]
    [ShowCharacterName]
    public class CombatFormationPanelGUIBehaviour : ModalGUIBehaviour
    {
        private CombatFormationPanel combatFormationPanel;
        private CombatFormationType formationType;
        private int mission;
        private int step;

        protected void Awake()
        {
            GameObject goBaseFormationPanel = transform.FindChild("BaseFormationPanel").gameObject;
            combatFormationPanel = goBaseFormationPanel.GetComponent<CombatFormationPanel>();
            // The panel component is added if the object does not already have one.
            if (combatFormationPanel == null)
                combatFormationPanel = goBaseFormationPanel.AddComponent<CombatFormationPanel>();
        }

        public override void Init()
        {
            // mission and step may still hold values from an earlier Prepare call, but for the
            // other kinds the panel's Prepare methods ignore them and set -1.
            if (formationType == CombatFormationType.Mission)
            {
                combatFormationPanel.PrepareForMission(mission, step);
            }
            else if (formationType == CombatFormationType.Expedition)
            {
                combatFormationPanel.PrepareForExpedition(step);
            }
            else if (formationType == CombatFormationType.EliteMission)
            {
                combatFormationPanel.PrepareForEliteMission(mission);
            }
            else if (formationType == CombatFormationType.GodTrial)
            {
                combatFormationPanel.PrepareForGodTrial();
            }
            else if (formationType == CombatFormationType.Dragon)
            {
                combatFormationPanel.PrepareForDragon();
            }

            // The panel is initialised before the base modal setup.
            combatFormationPanel.Init();
            base.Init();
        }

        public override void Refresh()
        {
            base.Refresh();

            combatFormationPanel.Refresh();
        }

        public override void Hide()
        {
            base.Hide();

            combatFormationPanel.Hide();
        }

        public override void Dispose()
        {
            base.Dispose();

            combatFormationPanel.Dispose();

        }

        public void PrepareForMission(int mission, int step)
        {
            this.mission = mission;
            this.step = step;

            this.formationType = CombatFormationType.Mission;
        }

        public void PrepareForExpedition(int step)
        {
            this.step = step;

            this.formationType = CombatFormationType.Expedition;
        }

        public void PrepareForEliteMission(int mission)
        {
            this.mission = mission;

            this.formationType = CombatFormationType.EliteMission;
        }

        public void PrepareForGodTrial()
        {
            this.formationType = CombatFormationType.GodTrial;
        }

        public void PrepareForDragon()
        {
            this.formationType = CombatFormationType.Dragon;
        }

        public GameObject GetGoGridPetFormation()
        {
            return combatFormationPanel.GetGoGridPetFormation();
        }

        public GameObject GetGoMaskGoddess()
        {
            return combatFormationPanel.GetGoMaskGoddess();
        }

        public GameObject GetGoGridGoddessFormation()
        {
            return combatFormationPanel.GetGoGridGoddessFormation();
        }

        public GameObject GetButtonStartCombat()
        {
            return combatFormationPanel.GetButtonStartCombat();
        }

        public bool IsPetInFormation(int itemIndex)
        {
            return combatFormationPanel.IsPetInFormation(itemIndex);
        }

        public bool IsGoddessListActive()
        {
            return combatFormationPanel.IsGoddessListActive();
        }

        public bool CanActivateAnyHero()
        {
            return combatFormationPanel.CanActivateAnyHero();
        }
    }
}
