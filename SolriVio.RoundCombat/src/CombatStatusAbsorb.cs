/*
 * Implements a damage shield: a pool read from EffectValue soaks up the owner's final received
 * damage until it is spent. The status hooks the final-damage handlers and calls AddValidTimes at
 * each round end. On each clear-status pass, it removes itself once the pool is empty. Dispose
 * unhooks all three handlers.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat.Config;

namespace SolriVio.RoundCombat
{
    public class CombatStatusAbsorb : CombatStatus
    {
        /// <summary>
        /// Remaining absorb pool; with non-negative damage and a non-negative start, it never drops
        /// below zero.
        /// </summary>
        protected int damageAbosorb;

        public CombatStatusAbsorb(Dictionary<string, object> statusInfo, CombatActor owner)
            : base(statusInfo, owner)
        {
            damageAbosorb = Convert.ToInt32(statusInfo["EffectValue"]);

            owner.FixFinalReceivedDamageHandlers += handleFixReceivedDamage;
            owner.CombatOb.RoundEnded += handleRoundEnded;
            owner.ClearStatusHandlers += handleClearStatusHandlers;

        }

        public override string GetStatusAlias()
        {
            return "护盾";
        }

        public override void Dispose()
        {
            base.Dispose();
            owner.FixFinalReceivedDamageHandlers -= handleFixReceivedDamage;
            owner.CombatOb.RoundEnded -= handleRoundEnded;
            owner.ClearStatusHandlers -= handleClearStatusHandlers;
        }

        public override void ApplyImmediately()
        {
            
        }

        protected virtual bool handleFixReceivedDamage(ref int damage, string sourceUID)
        {
            // Example: pool 30 and a hit of 50 leave 20 damage and an empty pool, while pool 30
            // and a hit of 10 leave pool 20 and no damage.
            if (damage > damageAbosorb)
            {
                damage = damage - damageAbosorb;
                damageAbosorb = 0;
            }
            else
            {
                damageAbosorb -= damage;
                damage = 0;
            }
            // The absorb message goes out on every call, even when the pool was already empty.
            owner.CombatOb.SendCombatMessageToClient(CombatAbsorbDamage.Build(owner.UID));
            return true;
        }

        protected virtual void handleRoundEnded(int round)
        {
            AddValidTimes();
        }

        protected virtual bool handleClearStatusHandlers(string sourceUID)
        {
            // Removal happens only here, not in the damage handler, so an emptied shield stays
            // attached until the owner runs its clear-status handlers.
            if (damageAbosorb <= 0)
            {
                owner.ClearStatus(statusName);
            }
            return true;
        }

        /// <summary>
        /// Finds a SkillEffect config entry with the given ID, takes its first effect dictionary
        /// holding fieldName, and returns that value plus the fieldName+"Increase" value times lv.
        /// For example, 10 + 2 × 3 gives 16. It returns 0 when no entry matches or when the matched
        /// entry has no such field.
        /// </summary>
        private int getSkillAddtion(int id, int lv, string fieldName)
        {
            Config.SkillEffect[] skillEffect = ConfigManager.Instance.GetConfig<Config.SkillEffect[]>();
            foreach (Config.SkillEffect effect in skillEffect)
            {
                if (effect.ID != id)
                {
                    continue;
                }

                List<Dictionary<string, object>> list = effect.SkillEffects;
                foreach (Dictionary<string, object> dict in list)
                {
                    if (dict.ContainsKey(fieldName))
                    {
                        int value = Convert.ToInt32(dict[fieldName]);
                        string cumulativeValue = fieldName + "Increase";
                        if (dict.ContainsKey(cumulativeValue))
                        {
                            int increaseV = Convert.ToInt32(dict[cumulativeValue]);
                            return value + increaseV * lv;
                        }

                        return value;
                    }
                }
                // Only the first entry with a matching ID is searched; later entries with the same
                // ID are never reached.
                return 0;
            }
            return 0;
        }
    }
}
