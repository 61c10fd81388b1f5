/*
 * Holds the Titan mode's map and event configuration and runs one Titan combat from start to
 * server verification. Init reads the Titan config, maps the event steps of the mission map named
 * by MapName to teleport targets, and indexes TitanEvent configs by ID, so it depends on
 * ConfigManager and MissionCore returning data. StartCombat records the step and battlefield.
 * VerifyCombatResult applies HP and rage consumption to the character and the opponent, then sends
 * the combat summary online. The server reply arrives through the TitanCombatVerifyResult event,
 * whose handler completes the operation, clears the recorded state, disposes the combat and raises
 * OnTitanCombatVerified.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;
using SolriVio.RoundCombat;

namespace SolriVio.Client
{
    public sealed class TitanCore
    {
        private static readonly TitanCore instance = new TitanCore();
        public static TitanCore Instance { get { return instance; } }

        /// <summary>
        /// The step of the combat in progress, or -1 when there is none. StartCombat sets it, the
        /// verify request sends it, and the verify handler resets it to -1.
        /// </summary>
        private int combatStep = -1;

        public Config.Titan TitanConfig { get; private set; }
        public string BattlefieldName { get; private set; }

        /// <summary>
        /// Maps an event step to the step it teleports to, as read from the mission map.
        /// </summary>
        private Dictionary<int, int> allEventSteps;
        /// <summary>
        /// TitanEvent configs keyed by their ID.
        /// </summary>
        private Dictionary<int, TitanEvent> allEventConfigs;

        private TitanCore()
        {
            allEventSteps = new Dictionary<int, int>();
            allEventConfigs = new Dictionary<int, TitanEvent>();

            // The handler is subscribed once, when the singleton is constructed, so every
            // TitanCombatVerifyResult reply reaches this instance.
            Client.Command.TitanCombatVerifyResult.OnExecute += handleOnVerifyTitanCombatResult;
        }

        /// <summary>
        /// Raised at the end of the verify handler with the server's verdict, after the combat
        /// state has been cleared and the combat disposed.
        /// </summary>
        public event Action<bool> OnTitanCombatVerified;

        public void Init()
        {
            // TitanConfig stays null until Init runs, and the step, opponent and teleport helpers
            // all read TitanConfig.MapName, so they need Init to have run first.
            TitanConfig = ConfigManager.Instance.GetConfig<Config.Titan>();
            Config.MissionMap mm = MissionCore.Instance.GetMissionMapConfig(TitanConfig.MapName);

            if (mm.EventSteps != null)
            {
                //eventID -> teleportTarget
                foreach (var tpi in mm.EventSteps)
                {
                    // Dictionary.Add throws on a repeated key, so EventStep values on the map must
                    // be distinct.
                    allEventSteps.Add(tpi.EventStep, tpi.TeleportTarget);
                }
            }

            TitanEvent[] te = ConfigManager.Instance.GetConfig<TitanEvent[]>();
            foreach (var entry in te)
            {
                // Likewise, TitanEvent IDs must be distinct, or Add throws.
                allEventConfigs.Add(entry.ID, entry);
            }
        }

        #region Step
        public int GetFirstStep()
        {
            return MissionCore.Instance.GetFirstStep(TitanConfig.MapName);
        }

        public int GetFinalStep()
        {
            return MissionCore.Instance.GetFinalStep(TitanConfig.MapName);
        }

        /// <summary>
        /// -1 is rejected before the comparison, so the no-step value never counts as final. For
        /// example, with a final step of 12, IsFinalStep(12) is true and IsFinalStep(-1) is false.
        /// </summary>
        public bool IsFinalStep(int step)
        {
            return step != -1 && GetFinalStep() == step;
        }

        public bool IsStepConnect(int fromStep, int toStep)
        {
            return MissionCore.Instance.IsStepConnect(TitanConfig.MapName, fromStep, toStep);
        }

        /// <summary>
        /// Each call reloads the map config and copies its MonsterSteps through GetOpponentSteps.
        /// </summary>
        public bool HasEnemy(int step)
        {
            return instance.GetOpponentSteps().Contains(step);
        }
        #endregion

        #region Event

        public List<int> GetEventSteps()
        {
            // Returns a copy of the keys, so a caller changing the list leaves the event table
            // untouched.
            return new List<int>(allEventSteps.Keys);
        }

        public List<int> GetOpponentSteps()
        {
            Config.MissionMap mm = MissionCore.Instance.GetMissionMapConfig(TitanConfig.MapName);

            // A missing map yields an empty list, so HasEnemy is false for every step and
            // StartCombat does nothing.
            if (mm == null)
                return new List<int>();
            else
                return new List<int>(mm.MonsterSteps);
        }

        /// <summary>
        /// Returns null when the ID is not configured.
        /// </summary>
        public MissionEventType? GetEventType(int eventID)
        {
            if (allEventConfigs.ContainsKey(eventID))
                return (MissionEventType)allEventConfigs[eventID].EventType;
            else
                return null;
        }

        public string GetEventModelBefore(int eventID)
        {
            if (allEventConfigs.ContainsKey(eventID))
                return allEventConfigs[eventID].ModelBefore;
            else
                return string.Empty;
        }

        public string GetEventComboAnimBefore(int eventID)
        {
            if (allEventConfigs.ContainsKey(eventID))
                return allEventConfigs[eventID].ComboAnimBefore;
            else
                return string.Empty;
        }
        #endregion

        #region Teleport

        /// <summary>
        /// -1 marks a step that has no teleport event, and CanBeTeleporter depends on that value.
        /// </summary>
        public int GetTeleportTarget(int step)
        {
            return allEventSteps.ContainsKey(step) ? allEventSteps[step] : -1;
        }

        public bool CanBeTeleporter(int step)
        {
            return GetTeleportTarget(step) != -1;
        }
        #endregion

        #region Combat
        /// <summary>
        /// Does nothing on a step without an enemy. Otherwise it stores the step and battlefield
        /// name, which VerifyCombatResult and the verify handler later read and clear.
        /// </summary>
        public void StartCombat(int step, string battlefieldName)
        {
            if (!HasEnemy(step))
                return;

            combatStep = step;
            BattlefieldName = battlefieldName;

            List<CombatActor> attackers = GameWorld.Instance.CurrentCharacter.GetCombatants(CombatSource.Titan);
            List<CombatActor> defenders = GameWorld.Instance.CurrentCharacter.GetDefendersForTitan();

            CombatCore.Instance.StartCombat(attackers, defenders, CombatSource.Titan, battlefieldName, true, null);
        }

        /// <summary>
        /// Meant for after the combat ends: with no combat, or a combat that is not finished, it
        /// returns without updating consumption or sending anything.
        /// </summary>
        public void VerifyCombatResult()
        {
            ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;
            if (combat == null)
                return;

            if (!combat.IsFinished)
                return;

            //update character combatant
            Dictionary<string, TitanConsumeInfo> combatantConsumeInfos = updateTitanConsumes();

            //send verify request
            byte[] data =
                Message.VerifyTitanCombatResult.Build(combatStep, (int)combat.CombatSummary.Result,
                    combat.CombatSummary.AttackerDeathCount, combat.CombatSummary.DefenderDeathCount, combat.CombatSummary.LastRound,
                    combatantConsumeInfos);

            // The operation stays open until handleOnVerifyTitanCombatResult calls
            // CompleteOnlineOperation for the same OperationType.
            OperationCore.Instance.DoOnlineOperation(OperationType.VerifyTitanCombat, data, false);
        }

        /// <summary>
        /// Steps run in order: complete the online operation, take the combat reference, clear the
        /// step and battlefield, dispose the combat, apply a verified win, then notify listeners.
        /// </summary>
        private void handleOnVerifyTitanCombatResult(bool verifyResult)
        {
            OperationCore.Instance.CompleteOnlineOperation(OperationType.VerifyTitanCombat);

            // The reference is read before DisposeCurrentCombatOb, so the result check below uses
            // this same combat object.
            ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;

            combatStep = -1;

            BattlefieldName = string.Empty;

            CombatCore.Instance.DisposeCurrentCombatOb();

            // verification is successful.
            if (verifyResult)
            {
                //Character wins.
                if (combat.CombatSummary.Result == CombatResult.AttackerWin || combat.CombatSummary.Result == CombatResult.DrawGame)
                {
                    // Only reached when the server verified the result and the summary is
                    // AttackerWin or DrawGame; both count as success.
                    GameWorld.Instance.CurrentCharacter.ChallengeTitanOpponentSucceeded();
                }
            }

            // Raised for a false verdict too, so listeners learn of rejections as well as
            // successes.
            if (OnTitanCombatVerified != null)
                OnTitanCombatVerified(verifyResult);
        }

        /// <summary>
        /// Updates the character, the opponent and their pets with each combatant's rage, HP loss
        /// and alive state, and returns these values keyed by combatant UID for the verify request.
        /// </summary>
        private Dictionary<string, TitanConsumeInfo> updateTitanConsumes()
        {
            ManualRoundCombat combat = CombatCore.Instance.CurrentCombatOb;
            Dictionary<string, TitanConsumeInfo> updates = new Dictionary<string, TitanConsumeInfo>();

            //bad status. TitanConsume will not be modified.
            if (combat.CombatSummary.Result == CombatResult.BadStatus)
                return updates;

            Character character = GameWorld.Instance.CurrentCharacter;

            //Attackers
            foreach (var attacker in combat.Attackers)
            {
                // Only Character and Pet combatants are kept; every other combatant type is
                // neither updated nor reported.
                if (attacker.CombatantType != CombatantType.Character
                    && attacker.CombatantType != CombatantType.Pet)
                    continue;

                // LostHp is floored at 0: BaseHp 500 with Hp 320 gives 180, while Hp 620 gives 0
                // rather than -120.
                TitanConsumeInfo tci = new TitanConsumeInfo()
                {
                    Rage = attacker.Rage,
                    LostHp = Math.Max(attacker.BaseHp - attacker.Hp, 0),
                    Alive = !attacker.IsDead
                };

                // A draw (both sides fell) counts every combatant as dead with full HP lost and zero
                // rage. For example, BaseHp 500 gives LostHp 500.
                if (combat.CombatSummary.Result == CombatResult.DrawGame)
                {
                    tci.Rage = 0;
                    tci.LostHp = attacker.BaseHp;
                    tci.Alive = false;
                }

                if (attacker.CombatantType == CombatantType.Character)
                {
                    character.UpdateTitanConsume(tci);
                }
                else if (attacker.CombatantType == CombatantType.Pet)
                {
                    // A pet UID not found on the character is still reported in the returned map
                    // but is not updated locally.
                    Pet pet = character.GetPetByUID(attacker.UID);
                    if (pet != null)
                    {
                        pet.UpdateTitanConsume(tci);
                    }
                }

                // Attackers and defenders go into the same dictionary, and Add throws on a
                // repeated key, so UIDs must be unique across both sides.
                updates.Add(attacker.UID, tci);
            }

            //Defenders
            foreach (var defender in combat.Defenders)
            {
                if (defender.CombatantType != CombatantType.Character
                    && defender.CombatantType != CombatantType.Pet)
                    continue;

                TitanConsumeInfo tci = new TitanConsumeInfo()
                {
                    Rage = defender.Rage,
                    LostHp = Math.Max(defender.BaseHp - defender.Hp, 0),
                    Alive = !defender.IsDead
                };

                // Defenders get the same draw override as attackers.
                if (combat.CombatSummary.Result == CombatResult.DrawGame)
                {
                    tci.Rage = 0;
                    tci.LostHp = defender.BaseHp;
                    tci.Alive = false;
                }

                if (defender.CombatantType == CombatantType.Character)
                {
                    // Defender values are applied to the character's TitanOpponent and to its
                    // TitanPet entries, not to the character's own pets.
                    character.TitanOpponent.UpdateTitanConsume(tci);
                }
                else if (defender.CombatantType == CombatantType.Pet)
                {
                    TitanPet pet = character.TitanOpponent.GetPetByUID(defender.UID);
                    if (pet != null)
                    {
                        pet.UpdateTitanConsume(tci);
                    }
                }

                updates.Add(defender.UID, tci);
            }

            return updates;
        }
        #endregion
    }
}
