/*
 * Skill effect that computes and deals damage to the skill's cast targets, and that other effects
 * hook into. Base damage comes from the caster's NormalAttack, scaled by a percent and given a
 * fixed bonus for Normal and Unique skills. ApplySkillEffect builds a per-target damage map and
 * lets FixExtraDamageHandlers subscribers add to it. It then adds fixed damage to non-dodgers,
 * runs the caster-side and then the target-side final fixes, and sends one attack message. Finally
 * it clears damage-related statuses, applies damage, queues attacked events for skill end and
 * fires kill events for dead targets.
 */
#region namespace
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
#endregion

namespace SolriVio.RoundCombat
{
    /// <summary>
    /// 法术效果逻辑
    /// </summary>
    public class SkillEffectDamage : SkillEffect
    {
        /// <summary>
        /// Raised at the end of calcSkillDamage with the damage map and the matching extra-damage
        /// map, both keyed by target UID and already holding an entry for every target; handlers
        /// add to existing entries.
        /// </summary>
        public event Action<Dictionary<string, int>, Dictionary<string, int>> FixExtraDamageHandlers;

        // 原始伤害值: 时间无关
        private int originDamage;
        // 额外的固定伤害
        private int fixedDamage;
        // 总伤害值
        private int totalDamage;
        /// <summary>
        /// Reset at the start of every ApplySkillEffect and filled only in the first pass of
        /// calcSkillDamage.
        /// </summary>
        public int TotalDamage { get { return totalDamage; } }

        /// <summary>
        /// 创造一个法术效果伤害对象
        /// </summary>
        /// <param name="skill"></param>
        public SkillEffectDamage(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            this.skill = skill;

            // Attack skills (normal and unique) scale damage by percent and add a fixed bonus; other
            // types (basic attack, hit-back, rush) use plain normal attack with no fixed damage.
            if (skill.SkillType == SkillType.Normal || skill.SkillType == SkillType.Unique)
            {
                // 原始伤害:普通攻击
                originDamage = skill.Owner.NormalAttack;
                // e.g. NormalAttack 300 and AddtionPercent 150 give (int)(450f) = 450, which
                // CalcFinalDamage then adjusts with the skill's range.
                int percent = getSkillEffectValue("AddtionPercent");
                // FixedAddtion becomes fixedDamage, which skips defense because it is added after
                // the extra-damage handlers and before the final caster and target fixes.
                int value = getSkillEffectValue("FixedAddtion");
                // 计算原始伤害值
                originDamage = Formulas.CalcFinalDamage((int)(originDamage * percent / 100f), this.skill.SkillConfig.Range);
                // 计算固定伤害值
                fixedDamage = Formulas.CalcFinalDamage(value, this.skill.SkillConfig.Range);
            }
            else
            {
                // 原始伤害值
                originDamage = skill.Owner.NormalAttack;
                // 固定伤害
                fixedDamage = 0;
            }
        }

        /// <summary>
        /// 应用法术效果
        /// </summary>
        public override void ApplySkillEffect()
        {
            // 1. 计算伤害列表
            totalDamage = 0;
            // 1.1 计算应用最终伤害值
            Dictionary<string, int> damageInfo = new Dictionary<string, int>();
            // The first cast target counts as the main target for the attacked events queued
            // below.
            string mainTargetUID = ((CombatSkillActive)skill).CastTargets.Count > 0 ? ((CombatSkillActive)skill).CastTargets[0].UID : string.Empty;

            // 1.2 额外伤害的来源情况
            Dictionary<string, int> extraDamageInfo = new Dictionary<string, int>();
            // Fills both maps; extra damage from hooked effects is already inside damageInfo when
            // this returns.
            calcSkillDamage(damageInfo, extraDamageInfo);

            // 2. 给列表附加固定伤害
            List<string> targetUIDs = new List<string>(damageInfo.Keys);
            foreach (string targetUID in targetUIDs)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                // A dodging target keeps its map entry but gets no fixed damage; its value still
                // goes through every later step.
                if (target.DodgeFlag)
                {
                    continue;
                }
                damageInfo[targetUID] += fixedDamage;
            }
            // 3. 给列表附加魔法盾
            foreach (string targetUID in targetUIDs)
            {
                int value = damageInfo[targetUID];
                // Caster-side final fix runs for all targets in its own pass before any
                // target-side fix; the value goes in and out by ref.
                skill.Owner.FixFinalAppliedDamage(ref value, targetUID);
                damageInfo[targetUID] = value;
            }
            // 4. 魔法盾反射
            foreach (string targetUID in targetUIDs)
            {
                int value = damageInfo[targetUID];
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                // Target-side final fix gets the caster UID and the value left by the caster-side
                // pass.
                target.FixFinalReceivedDamage(ref value, skill.Owner.UID);
                damageInfo[targetUID] = value;
            }
            // 5. 应用这些伤害
            // 5.1 发送伤害通知
            skill.Owner.CombatOb.SendCombatMessageToClient(CombatAttack.Build(skill.Owner.UID, skill.SkillID, damageInfo, extraDamageInfo));
            // 5.2 先要清除伤害相关状态
            foreach (string targetUID in targetUIDs)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                // Clearing runs for all targets before any ReceiveDamage call; if the order were
                // reversed, damage would be applied while those statuses were still in place.
                target.ClearStatusAfterDamage(skill.Owner.UID);
            }
            // 5.3 最后应用这些伤害
            foreach (string targetUID in damageInfo.Keys)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                int damage = damageInfo[targetUID];

                // damage and targetUID are declared per iteration, so each deferred callback keeps
                // its own target's values.
                target.ReceiveDamage(damage);
                ((CombatSkillActive)skill).RegisterSkillEndCallback(() =>
                {
                    target.FireActorAttackedEvent(skill.Owner.UID, skill.SkillID, damage, targetUID.Equals(mainTargetUID));
                });
            }
            // 6. 执行杀死对方的操作
            foreach (string targetUID in damageInfo.Keys)
            {
                CombatActor target = skill.Owner.CombatOb.GetCombatActor(targetUID);
                // Death is checked only after every target has received damage.
                if (!target.IsDead)
                {
                    continue;
                }
                // The skill ID is passed along, which lets SkillEffectDeadRush react only to kills
                // made by its own skill.
                skill.Owner.FireKillTargetEvent(targetUID, skill.SkillID);
            }
        }

        public override void Dispose()
        {
            // nothing
        }

        /// <summary>
        /// Builds both maps in three stages: attacker fix and defense per target, then each
        /// target's received-damage fix over the whole map, then the extra-damage handlers.
        /// </summary>
        private void calcSkillDamage(Dictionary<string, int> damageInfo, Dictionary<string, int> extraDamageInfo)
        {
            foreach (CombatActor target in ((CombatSkillActive)skill).CastTargets)
            {
                string targetUID = target.UID;
                // Every target starts from the same originDamage computed at construction.
                int damage = originDamage;
                // 7.1 第一步：通过攻击者的动态修正对角色的伤害进行修正，如血女血量越少伤害越高
                // 更改为只要攻击者有相应状态，就要修正伤害值
                skill.Owner.FixAppliedDamage(ref damage, targetUID, skill.SkillID);

                // 7.2 第二步：通过防守者的防御值计算最终伤害
                if (skill.Owner.AttackType == AttackType.PhysicalAttack)
                {
                    // Defence is used only for PhysicalAttack or MagicAttack types; any other type keeps
                    // the attacker-adjusted damage.
                    damage = Formulas.CalcSkillDamage(skill.Owner.Level, damage, target.Defense);
                }
                else if (skill.Owner.AttackType == AttackType.MagicAttack)
                {
                    // Magic attacks use the target's magic defense; any other attack type keeps
                    // the attacker-adjusted damage.
                    damage = Formulas.CalcSkillDamage(skill.Owner.Level, damage, target.MagicDefense);
                }
                // 得到最终伤害值
                // 保存
                damageInfo.Add(targetUID, damage);
                // Each target starts at 0 extra, so handlers can use +=; Add throws if a UID
                // repeats among the cast targets.
                extraDamageInfo.Add(targetUID, 0);
                
                // 统计总伤
                totalDamage += damage;
            }

            // 在计算完所有目标初始伤害后再修正伤害，如净血水将伤害降为0
            foreach (CombatActor target in ((CombatSkillActive)skill).CastTargets)
            {
                // Each target gets the whole map, not only its own entry, and runs only after
                // every target has a base value.
                target.FixReceivedDamage(damageInfo, skill.Owner.UID);
            }

            // Extra damage is added after received-damage fixes, so those fixes never see it, and
            // it is not counted in totalDamage.
            if (FixExtraDamageHandlers != null)
            {
                FixExtraDamageHandlers(damageInfo, extraDamageInfo);
            }
        }
    }
}
