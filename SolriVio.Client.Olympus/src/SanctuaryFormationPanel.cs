/*
 * Drives the formation screen for one round of a multi-round sanctuary challenge, building on the
 * PVP formation panel. Init takes a round index and splits that round's opponent formation into a
 * goddess UID (the entry valued 0) and the other UIDs, then runs the base initialisation. The
 * displayer is found or added on the stage scene and given those opponent UIDs. The list passed to
 * the displayer and the portrait status labels both come from the player's per-round sanctuary
 * formations, so units placed in another round are marked. Closing or starting combat first saves
 * this round's edits as an offline operation, then closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;

using SolriVio.Message;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{

    public class SanctuaryFormationPanel : PVPFormationPanel
    {


        /// <summary>
        /// Index into both the player's FormationForSanctuary and the opponent's Formations. Init
        /// sets it, and every override here reads it to tell the round being edited from the
        /// others.
        /// </summary>
        public int CurrentRound;

        /// <summary>
        /// Gathers every UID placed in any round other than CurrentRound, skipping null round
        /// entries, and passes the list to the displayer with the sorted pets and goddesses. A UID
        /// used in two other rounds is added twice. With rounds [{a}, {b}, null] and CurrentRound
        /// 0, the list is [b].
        /// </summary>
        protected override void setFormationInfo()
        {
            Character chr = GameWorld.Instance.CurrentCharacter;
            List<string> otherFormation = new List<string>();
            if (chr.FormationForSanctuary != null)
            {
                for (int i = 0; i < chr.FormationForSanctuary.Length; ++i)
                {
                    if (i == CurrentRound)
                        continue;

                    Dictionary<string, int> formation = chr.FormationForSanctuary[i];
                    if (formation == null)
                        continue;
                    foreach (string uid in formation.Keys)
                    {
                        otherFormation.Add(uid);
                    }
                }
            }
            (formationDisplayer as PVPFormationDisplayer).SetFormationInfo(attackerFormationRoot, defenderFormationRoot, sortedPets, otherFormation, sortedGoddesses);
        }

        protected override void ensureFormationDisplayer(IGameStage currentStage)
        {
            GameObject go = currentStage.Scene;
            // A displayer already on the scene is reused. The press handler is subscribed only
            // when the component is first added, so repeated calls do not attach it again.
            formationDisplayer = go.GetComponent<SanctuaryFormationDisplayer>() as FormationDisplayer;
            if (formationDisplayer == null)
            {
                formationDisplayer = go.AddComponent<SanctuaryFormationDisplayer>() as FormationDisplayer;
                (formationDisplayer as SanctuaryFormationDisplayer).OnOpponentPressed += handleOnOpponentPressed;
            }
            // Enabled on every call, whether reused or just added, then given the opponent UIDs
            // and goddess UID that Init fills for the current round.
            formationDisplayer.enabled = true;
            (formationDisplayer as SanctuaryFormationDisplayer).PrepareForDisplay(opponentUIDs, opponentGoddessUID);
        }


        public override void Init(int round)
        {
            // Stored first, so every later override that reads CurrentRound sees this round.
            CurrentRound = round;
            Character chr = GameWorld.Instance.CurrentCharacter;
            Dictionary<string, int> formationInfo = chr.PVPOpponent.Formations[round];
            // The goddess UID is cleared here, so with no zero-valued entry it stays empty.
            opponentUIDs.Clear();
            opponentGoddessUID = null;
            // An entry valued 0 marks the opponent goddess, and every other entry is a unit. For
            // {g:0, p1:2, p2:5} the goddess UID becomes g and opponentUIDs becomes [p1, p2]. If
            // several entries are 0, the one enumerated last is kept.
            foreach (var pair in formationInfo)
            {
                if (pair.Value == 0)
                {
                    opponentGoddessUID = pair.Key;
                }
                else
                {
                    opponentUIDs.Add(pair.Key);
                }
            }
            // Called after the opponent fields are filled, so they are already set while the base
            // initialisation runs.
            base.Init(round);
        }

        protected override void confirmFormationChange()
        {
            Character chr = GameWorld.Instance.CurrentCharacter;
            // The round index must lie inside the player's sanctuary formation array, and that
            // round's entry must be non-null.
            OlympusDebug.Assert(chr.FormationForSanctuary != null && CurrentRound < chr.FormationForSanctuary.Length);
            Dictionary<string, int> currentFormation = chr.FormationForSanctuary[CurrentRound];
            OlympusDebug.Assert(currentFormation != null);
            // Fills formationChangeInfo from the edits against this round's saved formation, then
            // hands that info, tagged with the round index, to OperationCore as an offline
            // operation.
            confirmFormationChangeInfo(currentFormation);
            OfflineOperation op = new OperationChangeSanctuaryFormation(CurrentRound, formationChangeInfo);
            OperationCore.Instance.DoOfflineOperation(op);
        }


        protected override void startCombat()
        {
            // Runs the base combat start, then tells the sanctuary panel to begin the challenge.
            // The cast expects that panel's behaviour to be a SanctuaryPanelGUIBehaviour.
            base.startCombat();
            SanctuaryPanelGUIBehaviour gui = GUIResource.GetGUIBehaviour(GUIPanel.Sanctuary) as SanctuaryPanelGUIBehaviour;
            gui.StartChallenge();
        }

        /// <summary>
        /// The reset follows the confirm, so the edits are saved before the pending change info is
        /// cleared.
        /// </summary>
        protected override void onClickCloseButton()
        {
            confirmFormationChange();
            resetFormationChangeInfo();
            GUIManager.Instance.CloseGUI(GUIPanel.SanctuaryFormation, true, false);
        }

        /// <summary>
        /// Uses the same save, reset and close sequence as the close button; this handler does not
        /// call startCombat itself.
        /// </summary>
        protected override void onClickStartCombatButton()
        {
            confirmFormationChange();
            resetFormationChangeInfo();
            GUIManager.Instance.CloseGUI(GUIPanel.SanctuaryFormation, true, false);
        }

        /// <summary>
        /// Finds the opponent goddess placed in this round by checking each of the opponent's
        /// goddesses against the round's formation, and the last match in the list wins. With no
        /// match, the defender aura is redrawn with zero level and skill and an unknown attack
        /// type.
        /// </summary>
        protected override void redrawOpponentAuraSkillEffects()
        {
            PVPCharacter opponent = GameWorld.Instance.CurrentCharacter.PVPOpponent;
            PVPGoddess oppGoddess = null;
            foreach (PVPGoddess goddess in opponent.Goddesses)
            {
                if (opponent.Formations[CurrentRound].ContainsKey(goddess.UID))
                {
                    oppGoddess = goddess;
                }
            }

            bool hasGoddess;
            if (oppGoddess != null)
            {
                hasGoddess = true;
                redrawGoddessAuraSkillEffects(goGoddessSkillDefender, hasGoddess, oppGoddess.AuraSkillLevel, oppGoddess.AuraSkill, oppGoddess.AttackType, oppGoddess.Atk);
            }
            else
            {
                hasGoddess = false;
                redrawGoddessAuraSkillEffects(goGoddessSkillDefender, hasGoddess, 0, 0, AttackType.Unknown, 0);
            }

        }

        protected override void redrawPetPortraitItemStatus(Pet pet)
        {
            OlympusDebug.Assert(pet2PortraitStatus.ContainsKey(pet));
            GameObject goStatus = pet2PortraitStatus[pet];
            goStatus.SetActive(true);

            // Scans the rounds in order and stops at the first formation that contains the pet.
            // The label shows that round's one-based number only when it is not the current round.
            // With the pet in round 0 and CurrentRound 2, idx + 1 gives team 1. If the first match
            // is the current round, the label is empty even when a later round also holds the pet.
            int idx = 0;
            bool inAttFormationOfOtherRound = false;
            foreach (var formation in GameWorld.Instance.CurrentCharacter.FormationForSanctuary)
            {
                if (formation.ContainsKey(pet.UID))
                {
                    inAttFormationOfOtherRound = true;
                    break;
                }
                ++idx;
            }
            string statusText = inAttFormationOfOtherRound && idx != CurrentRound ? string.Format("第{0}队", idx + 1) : string.Empty;
            goStatus.GetComponent<UILabel>().text = statusText;
        }

        protected override void redrawCharacterPortraitItemStatus()
        {
            GameObject goStatus = characterPortraitStatus;
            goStatus.SetActive(true);

            // Same first-match scan as for pets, keyed by the player character's own UID.
            int idx = 0;
            bool inAttFormationOfOtherRound = false;
            foreach (var formation in GameWorld.Instance.CurrentCharacter.FormationForSanctuary)
            {
                if (formation.ContainsKey((GameWorld.Instance.CurrentCharacter as SimpleCharacter).UID))
                {
                    inAttFormationOfOtherRound = true;
                    break;
                }
                ++idx;
            }
            string statusText = inAttFormationOfOtherRound && idx != CurrentRound ? string.Format("第{0}队", idx + 1) : string.Empty;
            goStatus.GetComponent<UILabel>().text = statusText;
        }

        protected override void redrawGoddessPortraitItemStatus(Goddess goddess)
        {
            OlympusDebug.Assert(goddess2PortraitStatus.ContainsKey(goddess));
            GameObject goStatus = goddess2PortraitStatus[goddess];
            goStatus.SetActive(true);

            // Same first-match scan, keyed by the goddess UID.
            int idx = 0;
            bool inAttFormationOfOtherRound = false;
            foreach (var formation in GameWorld.Instance.CurrentCharacter.FormationForSanctuary)
            {
                if (formation.ContainsKey(goddess.UID))
                {
                    inAttFormationOfOtherRound = true;
                    break;
                }
                ++idx;
            }
            string statusText = inAttFormationOfOtherRound && idx != CurrentRound ? string.Format("第{0}队", idx + 1) : string.Empty;
            goStatus.GetComponent<UILabel>().text = statusText;
        }

        protected override void clickGoddessPortrait(GameObject goPortrait)
        {
            // Clicks on portraits that map to no goddess, or that are darkened, are ignored.
            // Otherwise the goddess goes to the displayer's TryAutoAddFormationGoddess.
            if (!portrait2Goddess.ContainsKey(goPortrait))
                return;

            if (darkenGoddessPortraits.Contains(goPortrait))
                return;
            Goddess goddess = portrait2Goddess[goPortrait];

            formationDisplayer.TryAutoAddFormationGoddess(goddess);
        }


    }

}
