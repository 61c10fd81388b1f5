/*
 * Drives the editor for the guard team of one sanctuary, building on the guard formation panel.
 * Prepare stores the sanctuary index, and it must run before Init. The displayer setup, the
 * other-teams list and the portrait labels all read that index to tell this sanctuary's entry in
 * FormationForSanctuaryGuard from the rest. Confirming writes the edits straight to the character
 * through ChangeSanctuaryGuardFormationClient and closes the panel, while the close button passes
 * through the base close handling before closing.
 */
using System.Collections.Generic;

using SolriVio.Base;
using SolriVio.Client;
using SolriVio.Message;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SanctuaryGuardFormationPanel : GuardFormationPanel
    {

        /// <summary>
        /// Index of the guard formation being edited. It stays 0 until Prepare is called.
        /// </summary>
        private int currentSanctuaryIndex
        {
            get;
            set;
        }

        public SanctuaryGuardFormationPanel()
            : base()
        {

        }

        public override void Init()
        {
            base.Init();
            Character chr = GameWorld.Instance.CurrentCharacter;
            if (chr == null)
                return;
        }

        public override void Dispose()
        {
            base.Dispose();
            Character chr = GameWorld.Instance.CurrentCharacter;
            if (chr == null)
                return;
        }

        public void Prepare(int sanctuaryIndex)
        {
            currentSanctuaryIndex = sanctuaryIndex;
        }

        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            // Force the scene to have a Formationdisplayer script.
            GameObject go = currentStage.Scene;
            // Reuses a displayer already on the scene or adds one, then enables it and points it
            // at the current sanctuary index.
            formationDisplayer = go.GetComponent<SanctuaryGuardFormationDisplayer>() as FormationDisplayer;
            if (formationDisplayer == null)
            {
                formationDisplayer = go.AddComponent<SanctuaryGuardFormationDisplayer>() as FormationDisplayer;
            }
            formationDisplayer.enabled = true;
            (formationDisplayer as SanctuaryGuardFormationDisplayer).PrepareDisplay(currentSanctuaryIndex);
        }

        /// <summary>
        /// Builds a list of every UID already placed in another sanctuary's guard formation,
        /// skipping the current index and null entries. Duplicates remain when a UID appears in
        /// several. Only the attacker root is passed, unlike the round panel.
        /// </summary>
        protected override void setFormationInfo()
        {
            Character chr = GameWorld.Instance.CurrentCharacter;
            List<string> otherFormation = new List<string>();
            if (chr.FormationForSanctuaryGuard != null)
            {
                for (int i = 0; i < chr.FormationForSanctuaryGuard.Length; ++i)
                {
                    if (i == currentSanctuaryIndex)
                        continue;

                    Dictionary<string, int> formation = chr.FormationForSanctuaryGuard[i];
                    if (formation == null)
                        continue;
                    foreach (string uid in formation.Keys)
                    {
                        otherFormation.Add(uid);
                    }
                }
            }
            (formationDisplayer as SanctuaryGuardFormationDisplayer).SetFormationInfo(attackerFormationRoot, sortedPets, otherFormation, sortedGoddesses);
        }

        protected override void confirmFormationChange()
        {
            Character chr = GameWorld.Instance.CurrentCharacter;
            // The index must lie inside the guard formation array, and that entry must be
            // non-null.
            OlympusDebug.Assert(chr.FormationForSanctuaryGuard != null && currentSanctuaryIndex < chr.FormationForSanctuaryGuard.Length);
            Dictionary<string, int> currentFormation = chr.FormationForSanctuaryGuard[currentSanctuaryIndex];
            OlympusDebug.Assert(currentFormation != null);
            // Fills formationChangeInfo from the edits against this sanctuary's saved formation
            // and applies it through the character for the same index. The panel is then closed
            // from here, not from a button handler.
            confirmFormationChangeInfo(currentFormation);
            chr.ChangeSanctuaryGuardFormationClient(currentSanctuaryIndex, formationChangeInfo);

            GUIManager.Instance.CloseGUI(GUIPanel.SanctuaryGuardFormation, true, false);
        }

        /// <summary>
        /// Closes after the base close handling, which discards the unconfirmed changes.
        /// </summary>
        protected override void onClickCloseButton()
        {
            base.onClickCloseButton();
            GUIManager.Instance.CloseGUI(GUIPanel.SanctuaryGuardFormation, true, false);
        }

        protected override void redrawPetPortraitItemStatus(Pet pet)
        {
            OlympusDebug.Assert(pet2PortraitStatus.ContainsKey(pet));
            GameObject goStatus = pet2PortraitStatus[pet];
            goStatus.SetActive(true);

            // Stops at the first guard formation that holds the pet and labels the portrait with
            // that formation's one-based number, unless it is the one being edited. For a pet
            // guarding sanctuary 1 while index 0 is edited, idx is 1 and the label uses 2.
            int idx = 0;
            bool inAttFormationOfOtherRound = false;
            foreach (var formation in GameWorld.Instance.CurrentCharacter.FormationForSanctuaryGuard)
            {
                if (formation.ContainsKey(pet.UID))
                {
                    inAttFormationOfOtherRound = true;
                    break;
                }
                ++idx;
            }
            string statusText = inAttFormationOfOtherRound && idx != currentSanctuaryIndex ? string.Format("第{0}队", idx + 1) : string.Empty;
            goStatus.GetComponent<UILabel>().text = statusText;
        }

        protected override void redrawCharacterPortraitItemStatus()
        {
            GameObject goStatus = characterPortraitStatus;
            goStatus.SetActive(true);

            // Same first-match scan as for pets, keyed by the player character's UID.
            int idx = 0;
            bool inAttFormationOfOtherRound = false;
            foreach (var formation in GameWorld.Instance.CurrentCharacter.FormationForSanctuaryGuard)
            {
                if (formation.ContainsKey((GameWorld.Instance.CurrentCharacter as SimpleCharacter).UID))
                {
                    inAttFormationOfOtherRound = true;
                    break;
                }
                ++idx;
            }
            string statusText = inAttFormationOfOtherRound && idx != currentSanctuaryIndex ? string.Format("第{0}队", idx + 1) : string.Empty;
            goStatus.GetComponent<UILabel>().text = statusText;
        }




        protected override void redrawGoddessPortraitItemStatus(Goddess goddess)
        {
            OlympusDebug.Assert(goddess2PortraitStatus.ContainsKey(goddess));
            GameObject goStatus = goddess2PortraitStatus[goddess];
            goStatus.SetActive(true);
            // Same first-match scan for the goddess. A first match at currentSanctuaryIndex leaves
            // the label empty.
            int idx = 0;
            bool inAttFormationOfOtherRound = false;
            foreach (var formation in GameWorld.Instance.CurrentCharacter.FormationForSanctuaryGuard)
            {
                if (formation.ContainsKey(goddess.UID))
                {
                    inAttFormationOfOtherRound = true;
                    break;
                }
                ++idx;
            }
            string statusText = inAttFormationOfOtherRound && idx != currentSanctuaryIndex ? string.Format("第{0}队", idx + 1) : string.Empty;
            goStatus.GetComponent<UILabel>().text = statusText;
        }

        protected override void clickGoddessPortrait(GameObject goPortrait)
        {
            // Ignores portraits that are unmapped or darkened; otherwise the goddess goes to the
            // displayer, which tries to place it.
            if (!portrait2Goddess.ContainsKey(goPortrait))
                return;

            if (darkenGoddessPortraits.Contains(goPortrait))
                return;
            Goddess goddess = portrait2Goddess[goPortrait];

            formationDisplayer.TryAutoAddFormationGoddess(goddess);
        }


    }


}
