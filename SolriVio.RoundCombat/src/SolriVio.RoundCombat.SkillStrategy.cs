/*
 * Picks which combat actors a skill lands on. ChooseCastTargets looks up the skill's config and
 * takes its strategy, or the strategy of the actor's first unique skill when the skill is Unique.
 * It then hands off to one private chooser, or to a random pick among enemies and teammates when
 * the actor has the Chaos status. Each chooser gets candidates from the enemy or teammate list and
 * orders them by one stat, with squared distance from the actor breaking ties. It then keeps at
 * most range actors from the front, so the result can hold fewer actors, down to none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolriVio.Base;

namespace SolriVio.RoundCombat
{
    public static class SkillStrategyHelper
    {
        /// <summary>
        /// Returns the ordered target list; skillID has to be present in the skill config, because
        /// the lookup below reads members of whatever FirstOrDefault returns.
        /// </summary>
        public static List<CombatActor> ChooseCastTargets(CombatActor actor, int skillID)
        {
            List<CombatActor> castTarget = null;

            var skillConfig = ConfigManager.Instance.GetConfig<Config.Skill[]>();
            var skill = skillConfig.Where(c => c.ID == skillID).FirstOrDefault();
            var applyType = skill.ApplyType;
            // A configured range of 0 or below is raised to 1, so every chooser tries for at least
            // one target.
            int range = Math.Max(1, skill.Range);
            SkillStrategy sstrategy = skill.Strategy;

            // 在这里读取天赋的施放策略.
            if (skill.Type == SkillType.Unique)
            {
                // For Unique skills the strategy comes from the first key of the actor's
                // UniqueSkills in the dictionary's enumeration order, while range and apply type
                // stay those of skillID.
                var uniqueSkillIDs = new List<int>(actor.UniqueSkills.Keys);
                if (uniqueSkillIDs.Count > 0)
                {
                    var skillIDInList = uniqueSkillIDs[0];
                    var uniqueSkill = skillConfig.Where(c => c.ID == skillIDInList).FirstOrDefault();
                    sstrategy = uniqueSkill.Strategy;
                }
            }

            // Chaos ignores both the strategy and the apply type and draws at random from enemies
            // and teammates, leaving out the actor itself.
            if (actor.CheckStatus("Chaos"))
            {
                castTarget = chooseRandomTargetsExceptSelf(actor, range);
            }
            else
            {
                switch (sstrategy)
                {
                    case SkillStrategy.Random:
                        castTarget = chooseRandomTargets(actor, applyType, range);
                        break;
                    // NearFirst and any strategy value without its own case fall back to
                    // nearest-first.
                    case SkillStrategy.NearFirst:
                    default:
                        castTarget = chooseNearTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.WeakFirst:  //血最少
                        castTarget = chooseWeakestTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.LowHpFirst: // 血最少 
                        castTarget = chooseLowHpTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.HighAtkFirst:
                        castTarget = chooseHighAtkTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.HighDefFirst:
                        castTarget = chooseHighDefTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.BuffFirst:  // 随身有buff的
                        castTarget = chooseBuffTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.DebuffFirst:   
                        castTarget = chooseDebuffTargets(actor, applyType, range);
                        break;
                    case SkillStrategy.FranticFirst: // 怒气
                        castTarget = chooseFranticTargets(actor, applyType, range);
                        break;
                }
            }

            return castTarget;
        }

        /// <summary>
        /// Orders candidates nearest first, then moves the actor's previous living target to the
        /// front, but only when the nearest candidate is in the same camp as that target. A skill
        /// aimed at enemies therefore does not carry over a teammate target, or the reverse.
        /// </summary>
        private static List<CombatActor> chooseNearTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> targets = getCombatActorsByApplyType(actor, applyType);
            sortTargetsByDistance(targets, actor);

            // 优先向短程目标的上次施法目标施放
            if (actor.PrevCastTarget != null &&
                !actor.PrevCastTarget.IsDead)
            {
                if (targets.Count > 0 &&
                    targets[0].CampType == actor.PrevCastTarget.CampType)
                {
                    targets.Remove(actor.PrevCastTarget);
                    targets.Insert(0, actor.PrevCastTarget);
                }
            }

            // Keeps the first range entries: with 5 candidates and range 3 the first 3 are
            // returned, with 2 candidates both are, and no candidates gives an empty list.
            var validRange = Math.Min(targets.Count, range);
            targets = targets.GetRange(0, validRange);
            return targets;
        }

        /// <summary>
        /// 群攻技能优先选择攻击力最高的目标
        /// </summary>
        private static List<CombatActor> chooseHighAtkTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> targets = getCombatActorsByApplyType(actor, applyType);
            // Highest NormalAttack first; equal attack puts the nearer actor first.
            targets.Sort((t1, t2) =>
            {
                if (t1.NormalAttack != t2.NormalAttack)
                {
                    return t2.NormalAttack.CompareTo(t1.NormalAttack);
                }

                var d1 = PointF.SqrDistance(actor.Position, t1.Position);
                var d2 = PointF.SqrDistance(actor.Position, t2.Position);
                return d1.CompareTo(d2);
            });

            var validRange = Math.Min(targets.Count, range);
            targets = targets.GetRange(0, validRange);
            return targets;
        }

        private static List<CombatActor> chooseHighDefTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> targets = getCombatActorsByApplyType(actor, applyType);
            targets.Sort((t1, t2) =>
            {
                // Each actor is ranked by the larger of its two defenses, so Defense 30 with
                // MagicDefense 50 counts as 50 and comes ahead of an actor with 40 in both.
                int defence1 = t1.MagicDefense > t1.Defense ? t1.MagicDefense : t1.Defense;
                int defence2 = t2.MagicDefense > t2.Defense ? t2.MagicDefense : t2.Defense;

                if (defence1 != defence2)
                {
                    return defence2.CompareTo(defence1);
                }

                var d1 = PointF.SqrDistance(actor.Position, t1.Position);
                var d2 = PointF.SqrDistance(actor.Position, t2.Position);
                return d1.CompareTo(d2);
            });

            var validRange = Math.Min(targets.Count, range);
            targets = targets.GetRange(0, validRange);
            return targets;
        }

        private static List<CombatActor> chooseLowHpTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> targets = getCombatActorsByApplyType(actor, applyType);
            // Lowest absolute Hp first, whatever the MaxHp; ties go to the nearer actor.
            targets.Sort((t1, t2) =>
            {
                if (t1.Hp != t2.Hp)
                {
                    return t1.Hp.CompareTo(t2.Hp);
                }

                var d1 = PointF.SqrDistance(actor.Position, t1.Position);
                var d2 = PointF.SqrDistance(actor.Position, t2.Position);
                return d1.CompareTo(d2);
            });

            var validRange = Math.Min(targets.Count, range);
            targets = targets.GetRange(0, validRange);
            return targets;
        }

        private static List<CombatActor> chooseWeakestTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> targets = getCombatActorsByApplyType(actor, applyType);
            targets.Sort((t1, t2) =>
            {
                // Ranks by the fraction of health left, so 60 of 200 (0.3) comes before 50 of 100
                // (0.5) even though it has more Hp.
                var r1 = (float)t1.Hp / (float)t1.MaxHp;
                var r2 = (float)t2.Hp / (float)t2.MaxHp;

                if (r1 != r2)
                {
                    return r1.CompareTo(r2);
                }

                var d1 = PointF.SqrDistance(actor.Position, t1.Position);
                var d2 = PointF.SqrDistance(actor.Position, t2.Position);
                return d1.CompareTo(d2);
            });

            var validRange = Math.Min(targets.Count, range);
            targets = targets.GetRange(0, validRange);
            return targets;
        }

        private static List<CombatActor> chooseFranticTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> targets = getCombatActorsByApplyType(actor, applyType);
            // Highest Rage first, ties nearer first.
            targets.Sort((t1, t2) =>
            {
                if (t1.Rage != t2.Rage)
                {
                    return t2.Rage.CompareTo(t1.Rage);
                }

                var d1 = PointF.SqrDistance(actor.Position, t1.Position);
                var d2 = PointF.SqrDistance(actor.Position, t2.Position);
                return d1.CompareTo(d2);
            });

            var validRange = Math.Min(targets.Count, range);
            targets = targets.GetRange(0, validRange);
            return targets;
        }

        /// <summary>
        /// Puts actors carrying at least one Buff-type status ahead of the rest, each group nearest
        /// first, then cuts to range. With range 3, two buffed actors and several others, both
        /// buffed ones come first and the nearest unbuffed actor fills the last slot.
        /// </summary>
        private static List<CombatActor> chooseBuffTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> nearTargets = getCombatActorsByApplyType(actor, applyType);
            List<CombatActor> buffedTargets = new List<CombatActor>(nearTargets.Count);
            List<CombatActor> otherTargets = new List<CombatActor>(nearTargets.Count);
            foreach (CombatActor target in nearTargets)
            {
                // 只要带一个增益就算, 必须要有统一的切换技能. 不切换技能导致打一个boss卡来卡去(需要放技能的时候见鬼去了)
                if (target.GetBuffNames(BuffType.Buff).Count > 0)
                {
                    buffedTargets.Add(target);
                }
                else
                {
                    otherTargets.Add(target);
                }
            }
            if (buffedTargets.Count == 0)
            {
                // With no buffed candidate the result is plain nearest-first, including the
                // previous-target preference that the buffed path does not apply.
                return chooseNearTargets(actor, applyType, range);
            }

            sortTargetsByDistance(buffedTargets, actor);
            sortTargetsByDistance(otherTargets, actor);

            List<CombatActor> combinedTargets = new List<CombatActor>(buffedTargets);
            combinedTargets.AddRange(otherTargets);

            var validRange = Math.Min(combinedTargets.Count, range);
            return combinedTargets.GetRange(0, validRange);
        }

        /// <summary>
        /// Same as the buff chooser, but splits candidates on Debuff-type statuses instead.
        /// </summary>
        private static List<CombatActor> chooseDebuffTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> nearTargets = getCombatActorsByApplyType(actor, applyType);
            List<CombatActor> debuffedTargets = new List<CombatActor>(nearTargets.Count);
            List<CombatActor> otherTargets = new List<CombatActor>(nearTargets.Count);
            foreach (CombatActor target in nearTargets)
            {
                // 只要带一个减益就算, 必须要有统一的切换技能. 不切换技能导致打一个boss卡来卡去(需要放技能的时候见鬼去了)
                if (target.GetBuffNames(BuffType.Debuff).Count > 0)
                {
                    debuffedTargets.Add(target);
                }
                else
                {
                    otherTargets.Add(target);
                }
            }
            if (debuffedTargets.Count == 0)
            {
                return chooseNearTargets(actor, applyType, range);
            }

            sortTargetsByDistance(debuffedTargets, actor);
            sortTargetsByDistance(otherTargets, actor);

            List<CombatActor> combinedTargets = new List<CombatActor>(debuffedTargets);
            combinedTargets.AddRange(otherTargets);

            var validRange = Math.Min(combinedTargets.Count, range);
            return combinedTargets.GetRange(0, validRange);
        }

        private static List<CombatActor> chooseRandomTargetsExceptSelf(CombatActor actor, int range)
        {
            // Enemies and teammates are pooled together. GetAliveTeammates(false) leaves out the
            // actor, matching the method name.
            List<CombatActor> nearEnemies = new List<CombatActor>(actor.GetAttackableEnemies());
            nearEnemies.AddRange(actor.GetAliveTeammates(false));

            // Draws without replacement: each pick removes that actor from the pool, so no one is
            // chosen twice and the loop runs min(pool size, range) times.
            var validRange = Math.Min(nearEnemies.Count, range);
            List<CombatActor> targets = new List<CombatActor>(validRange);
            while (validRange > 0)
            {
                var index = Utils.GetRandom().Next(0, nearEnemies.Count);
                var ca = nearEnemies[index];
                targets.Add(ca);
                nearEnemies.Remove(ca);
                --validRange;
            }
            return targets;
        }


        /// <summary>
        /// Uniform draw without replacement from the apply-type candidates; Next's upper bound is
        /// exclusive, so the index always falls inside the shrinking list.
        /// </summary>
        private static List<CombatActor> chooseRandomTargets(CombatActor actor, SkillApplyType applyType, int range)
        {
            List<CombatActor> nearEnemies = getCombatActorsByApplyType(actor, applyType);

            var validRange = Math.Min(nearEnemies.Count, range);
            var targets = new List<CombatActor>();
            while (validRange > 0)
            {
                var index = Utils.GetRandom().Next(0, nearEnemies.Count);
                var ca = nearEnemies[index];
                targets.Add(ca);
                nearEnemies.RemoveAt(index);
                --validRange;
            }

            return targets;
        }

        /// <summary>
        /// The Enemy apply type gets attackable enemies; every other apply type gets living
        /// teammates, called with true where the Chaos path passes false to leave the actor out.
        /// </summary>
        private static List<CombatActor> getCombatActorsByApplyType(CombatActor actor, SkillApplyType applyType)
        {
            // 获取可施放的目标(攻击目标类型都是enemy, 治疗目标都是teammates)
            if (applyType == SkillApplyType.Enemy)
            {
                return actor.GetAttackableEnemies();
            }
            else
            {
                return actor.GetAliveTeammates(true);
            }
        }

        /// <summary>
        /// Sorts in place by squared distance, which gives the same order as true distance without
        /// a square root; List.Sort is not stable, so actors at equal distance may come out in
        /// either order.
        /// </summary>
        private static void sortTargetsByDistance(List<CombatActor> targets, CombatActor actor)
        {
            targets.Sort((t1, t2) =>
            {
                var d1 = PointF.SqrDistance(actor.Position, t1.Position);
                var d2 = PointF.SqrDistance(actor.Position, t2.Position);
                return d1.CompareTo(d2);
            });
        }
    }
}
