/*
 * Round combat driven one actor action at a time, in which players can queue one unique skill per
 * actor. Each ExecuteNextAction call runs the actor at the front of the round's list. When the
 * list is empty it starts a new round, and it ends the combat at the source's maximum round or
 * when IsCombatFinish reports the end. Queued skills live in inputActorSkills. Actor events remove
 * an entry after a successful action, a status that forbids action, a death, or a rage change that
 * leaves the actor unable to cast. Messages for the client are fed back through NetworkCore as if
 * they had been received.
 */
using SolriVio.Base;
using SolriVio.RoundCombat;
using System.Collections.Generic;

namespace SolriVio.Client {
    public class ManualRoundCombat : RoundCombat.RoundCombat {
        /// <summary>
        /// Pause makes ExecuteNextAction a no-op until ContinueCombat is called.
        /// </summary>
        public enum CombatState {
            InCombating,
            Pause
        }
        /// <summary>
        /// Starts as InCombating, the enum's first value, so a new combat runs without an explicit
        /// start.
        /// </summary>
        private CombatState currentCombatState;
        /// <summary>
        /// Actors still due to act this round; the front entry acts next, and it is removed only
        /// after its action.
        /// </summary>
        private List<CombatActor> actorList;
        /// <summary>
        /// Holds at most one entry per actor UID, which ActorCastUniqueSkill enforces.
        /// </summary>
        private List<InputActorSkill> inputActorSkills;

        public ManualRoundCombat (
            List<CombatActor> rawAttackers, List<CombatActor> rawDefenders,
            CombatSource combatSource, float battlefieldWidth, float battlefieldHeight)
        : base (rawAttackers, rawDefenders, combatSource, battlefieldWidth, battlefieldHeight) {
            actorList = new List<CombatActor> ();
            inputActorSkills = new List<InputActorSkill> ();
            // Subscribes to four events on every actor; didCombatFinished detaches all four.
            foreach (CombatActor combatActor in combatActors.Values) {
                combatActor.ActionEnded += handleActionEnded;
                combatActor.ActorApplyStatus += handleActorApplyStatus;
                combatActor.ActorDied += handleActorDied;
                combatActor.ActorRageChanged += handleActorRageChanged;
            }
        }

        public override Base.RoundCombatType CombatType {
            get {
                return Base.RoundCombatType.Manual;
            }
        }

        /// <summary>
        /// Ignores the request if this actor already has a queued skill, so the caller must undo
        /// that skill first. A positive id must be one of the actor's unique skills; an id of zero
        /// or less passes this check and is queued as given. After queuing, the actor's input skill
        /// id is reset and then refreshed.
        /// </summary>
        public void ActorCastUniqueSkill (string sourceUID, int inputSkillID) {
            CombatActor combatActor = GetCombatActor (sourceUID);
            foreach (InputActorSkill inputActorSkill in inputActorSkills) {
                if (inputActorSkill.ActorUID == sourceUID) {
                    // already has input skill
                    return;
                }
            }

            if (inputSkillID > 0 && !combatActor.UniqueSkills.ContainsKey (inputSkillID)) {
                // invalid skill
                return;
            }

            InputActorSkill inputActorSkill2 = new InputActorSkill {
                ActorUID = sourceUID,
                skillID = inputSkillID
            };
            inputActorSkills.Add (inputActorSkill2);
            combatActor.ResetInputUniqueSkillID ();

            combatActor.RefreshInputUniqueSkillID ();
        }

        /// <summary>
        /// Does nothing when the actor has no queued skill.
        /// </summary>
        public void UndoInputSkill (string actorUID) {
            removeInputActorSkill (actorUID);
        }

        /// <summary>
        /// Monsters and summons never read the player queue; their skill comes from
        /// GetNextUniqueSkill. Returns -1 when the actor has nothing queued.
        /// </summary>
        public override int GetInputUniqueSkillID (string actorUID) {
            CombatActor combatActor = GetCombatActor (actorUID);
            if (combatActor.CampType == Base.CampType.Defender || combatActor.CombatantType == Base.CombatantType.Summon) {
                return GetNextUniqueSkill (actorUID);
            }

            // The first match is the only one, since each actor has at most one entry.
            foreach(InputActorSkill inputActorSkill in inputActorSkills) {
                if (inputActorSkill.ActorUID == actorUID) {
                    return inputActorSkill.skillID;
                }
            }

            return -1;
        }

        /// <summary>
        /// Only changes the state, and the pending action stays in the list.
        /// </summary>
        public void PauseCombat () {
            currentCombatState = CombatState.Pause;
        }

        /// <summary>
        /// Resumes at once by running one action.
        /// </summary>
        public void ContinueCombat () {
            currentCombatState = CombatState.InCombating;
            ExecuteNextAction ();
        }

        public void ExecuteNextAction () {
            // While paused, nothing happens and the list is left as it was.
            if (currentCombatState == CombatState.Pause) {
                return;
            }

            // Reordering before each action lets a newly queued skill, or a monster that has just
            // become able to cast, jump to the front.
            if (roundCounter > 0) {
                adjustRoundActorList ();
            }

            // An empty list ends the current round. RoundEnd is reported only once a round has
            // actually run, and the combat finishes at the source's maximum instead of starting
            // another round. With a maximum of 30, for example, the end of round 30 sends
            // RoundEnd(30) and finishes the combat.
            if (actorList.Count == 0) {
                if (roundCounter > 0) {
                    didRoundEnded (roundCounter);
                    SendCombatMessageToClient (Message.RoundEnd.Build (roundCounter));
                }

                if (roundCounter >= CombatCore.Instance.GetCombatMaxRound (CombatSource)) {
                    didCombatFinished ();
                    return;
                }

                roundCounter++;
                didRoundStarted (roundCounter);
                actorList = rebuildRoundActorList ();
                adjustRoundActorList ();
            }

            CombatActor combatActor = actorList [0];

            combatActor.TryAction ();

            // The finish check comes before removal, so the last action of a combat sends no
            // ActorActionEnd message.
            if (IsCombatFinish ()) {
                didCombatFinished ();
                return;
            }

            actorList.RemoveAt (0);
            SendCombatMessageToClient (Message.ActorActionEnd.Build ());
        }

        /// <summary>
        /// Priority order: a summon already at the front stays there, then the first queued player
        /// actor able to cast, then the first alive monster able to cast. Only one actor is moved
        /// per call.
        /// </summary>
        protected override void adjustRoundActorList () {
            if (actorList.Count > 0) {
                CombatActor firstCombatActor = actorList [0];
                if (firstCombatActor.CombatantType == Base.CombatantType.Summon) {
                    // the summon will always be the first, no matter his rage
                    return;     
                }
            }

            // player's skill has higher priority
            foreach (InputActorSkill inputActorSkill in inputActorSkills) {
                // Queued entries are checked in the order they were added, so the earliest queued
                // actor that can cast goes first.
                CombatActor combatActor = GetCombatActor (inputActorSkill.ActorUID);
                if (combatActor.CanCastUniqueSkill ()) {
                    adjustActorToFirst (actorList, combatActor);
                    return;
                }
            }

            // Monsters are considered only when no queued player actor can cast.
            List<CombatActor> aliveMonsters = GetAliveActors (Base.CampType.Defender);
            foreach (CombatActor monster in aliveMonsters) {
                if (monster.CanCastUniqueSkill ()) {
                    adjustActorToFirst (actorList, monster);
                    return;
                }
            }
        }

        /// <summary>
        /// Marks the combat finished, reports AttackerLeave, and then detaches only the ActionEnded
        /// handlers.
        /// </summary>
        public void LeaveCombat () {
            IsFinished = true;
            AfterCombatFinished (Base.CombatResult.AttackerLeave);
            foreach (CombatActor combatActor in combatActors.Values) {
                combatActor.ActionEnded -= handleActionEnded;
            }  
        }

        /// <summary>
        /// Runs the base finish first, then detaches all four actor event handlers.
        /// </summary>
        protected override void didCombatFinished () {
            base.didCombatFinished ();
            foreach (CombatActor combatActor in combatActors.Values) {
                combatActor.ActionEnded -= handleActionEnded;
                combatActor.ActorApplyStatus -= handleActorApplyStatus;
                combatActor.ActorDied -= handleActorDied;
                combatActor.ActorRageChanged -= handleActorRageChanged;
            }  
        }

        /// <summary>
        /// Finishes with the result supplied by the GM path and detaches only the ActionEnded
        /// handlers.
        /// </summary>
        public void GMTerminateCombat (Base.CombatResult result) {
            IsFinished = true;
            AfterCombatFinished (result);
            foreach (CombatActor combatActor in combatActors.Values) {
                combatActor.ActionEnded -= handleActionEnded;
            }  
        }

        /// <summary>
        /// A round step here is a single action; the full round is spread over repeated calls.
        /// </summary>
        protected override void ExecuteRound () {
            ExecuteNextAction ();
        }

        /// <summary>
        /// Loops the message back locally, so the client's command handlers process it as if it had
        /// come from the network.
        /// </summary>
        public override void SendCombatMessageToClient (byte[] message) {
            NetworkCore.Instance.SimulateReceivedMessage (message);
        }

        private void removeInputActorSkill (string actorUID) {
            // Starts from a default entry. If no queued entry matches, its ActorUID stays unequal
            // to actorUID, and the method returns without touching the actor.
            InputActorSkill resultInputSkill = new InputActorSkill ();
            foreach (InputActorSkill inputActorSkill in inputActorSkills) {
                if (inputActorSkill.ActorUID == actorUID) {
                    resultInputSkill = inputActorSkill;
                    break;
                }
            }

            if (resultInputSkill.ActorUID != actorUID) {
                return;
            }

            inputActorSkills.Remove (resultInputSkill);

            CombatActor combatActor = GetCombatActor (actorUID);
            // Resetting and then refreshing makes the actor stop reflecting the removed skill.
            combatActor.ResetInputUniqueSkillID ();
            combatActor.RefreshInputUniqueSkillID ();
        }

        private void handleActionEnded (string actorUID, bool actionSuccess) {
            // A failed action keeps the queued skill, so it can be tried on a later turn.
            if (!actionSuccess) {
                return;
            }

            removeInputActorSkill (actorUID);
        }

        private void handleActorApplyStatus (string actorUID, string statusName) {
            // Only statuses that the config marks as forbidding action clear the queue; StatusCore
            // reports unknown names as not forbidding.
            if (!StatusCore.Instance.IsStatusForbidAction (statusName)) {
                return;
            }

            removeInputActorSkill (actorUID);
        }

        private void handleActorDied (string actorUID) {
            removeInputActorSkill (actorUID);
        }

        private void handleActorRageChanged (string actorUID) {
            CombatActor combatActor = GetCombatActor (actorUID);
            // The queued skill is kept while the actor can still cast it.
            if (combatActor.CanCastUniqueSkill ()) {
                return;
            }
            removeInputActorSkill (actorUID);
        }
    }
}
