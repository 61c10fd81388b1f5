/*
 * Skill effects that attach a named status to actors. The abstract base reads the status name and
 * a percent chance from the effect config. Its ApplySkillEffectImp rolls that chance, builds a
 * status-info dictionary from the effect entries plus the source actor and skill ID, and hands it
 * to the target's ApplyStatus. One subclass applies the status to the caster, and the other
 * applies it to each cast target that did not dodge.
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
    /// 为角色施加状态
    /// </summary>
    public abstract class SkillEffectApplyStatus : SkillEffect
    {
        protected string statusName;
        /// <summary>
        /// Chance out of 100 that the status is applied; it defaults to 100 when the config has no
        /// Odds entry.
        /// </summary>
        private int odds;

        /// <summary>
        /// 创建一个为目标添加状态的对象
        /// </summary>
        /// <param name="effectInfo"></param>
        /// <param name="skill"></param>
        public SkillEffectApplyStatus(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
            if (effectInfo.ContainsKey("StatusName"))
            {
                statusName = (string)effectInfo["StatusName"];
            }
            else
            {
                statusName = string.Empty;
            }

            if (effectInfo.ContainsKey("Odds"))
            {
                odds = Convert.ToInt32(effectInfo["Odds"]);
            }
            else
            {
                odds = 100;
            }
        }

        protected void ApplySkillEffectImp(CombatActor target, CombatActor source)
        {
            Random random = Utils.GetRandom();
            // random.Next(100) yields 0 to 99, so the status applies when the roll is below odds:
            // odds 30 succeeds on 0 to 29, odds 100 always succeeds, and odds 0 never does.
            if (random.Next(100) >= odds)
            {
                return;
            }
            // 2. 添加属性
            Dictionary<string, object> statusInfo = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in effectInfo)
            {
                // EffectType is not copied into the status info.
                if (pair.Key.Equals("EffectType"))
                {
                    continue;
                }
                // Any key whose name contains Increase is also left out, whatever else the name
                // contains.
                if (pair.Key.Contains("Increase"))
                {
                    continue;
                }
                if (pair.Key.Equals("StatusName"))
                {
                    // StatusName keeps its raw string value; every other entry is passed through
                    // getSkillEffectValue and stored as the int it returns.
                    statusInfo.Add(pair.Key, pair.Value);
                }
                else
                {
                    int value = getSkillEffectValue(pair.Key);
                    statusInfo.Add(pair.Key, value);
                }
            }
            // 0. 附加状态发起者
            statusInfo.Add("Source", source);
            // Source and SkillId are added after the copy, so Add throws if the effect config
            // already has a key with either name.
            statusInfo.Add("SkillId", skill.SkillID);
            // 3. 状态添加执行者
            target.ApplyStatus(statusName, statusInfo);
        }
    }

    /// <summary>
    /// 为自己添加一个状态
    /// </summary>
    public class SkillEffectStatusSelf : SkillEffectApplyStatus
    {
        /// <summary>
        /// 创建一个为自己添加状态的函数
        /// </summary>
        /// <param name="effectInfo"></param>
        /// <param name="skill"></param>
        public SkillEffectStatusSelf(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
        }

        /// <summary>
        /// 添加状态
        /// </summary>
        public override void ApplySkillEffect()
        {
            // The caster is both the target and the source.
            ApplySkillEffectImp(skill.Owner, skill.Owner);
        }

        public override void Dispose()
        {
            // nothing
        }
    }

    /// <summary>
    /// 为目标添加一个状态
    /// </summary>
    public class SkillEffectStatusTarget : SkillEffectApplyStatus
    {
        /// <summary>
        /// 创建一个为目标添加状态的函数
        /// </summary>
        /// <param name="effectInfo"></param>
        /// <param name="skill"></param>
        public SkillEffectStatusTarget(Dictionary<string, object> effectInfo, CombatSkillActive skill)
            : base(effectInfo, skill)
        {
        }

        /// <summary>
        /// 添加状态
        /// </summary>
        public override void ApplySkillEffect()
        {
            foreach (CombatActor target in ((CombatSkillActive)skill).CastTargets)
            {
                // A dodging target gets no chance roll and no status.
                if (target.DodgeFlag)
                {
                    continue;
                }
                // Each remaining target rolls the odds independently.
                ApplySkillEffectImp(target, skill.Owner);
            }
        }

        public override void Dispose()
        {
            // nothing
        }
    }
}
