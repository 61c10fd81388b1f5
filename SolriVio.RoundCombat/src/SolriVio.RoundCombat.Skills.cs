/*
 * Builds a combat skill's effect objects from config and runs them. The base class creates one
 * effect per configured entry by reflection and disposes them together. The active variant runs
 * against chosen targets, firing owner and target events around the effects and then any callbacks
 * registered during the cast. The passive variant just applies every effect.
 */
using System;
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Message;
using SolriVio.RoundCombat.Config;

namespace SolriVio.RoundCombat
{
    public abstract class CombatSkill : IDisposable
    {
        protected CombatActor owner;
        protected Skill skillConfig;
        protected List<SkillEffect> skillEffects;

        public CombatActor Owner
        {
            get { return owner; }
        }

        public int SkillID
        {
            get { return skillConfig.ID; }
        }

        public string Name
        {
            get { return skillConfig.Name; }
        }

        public SkillType SkillType
        {
            get { return skillConfig.Type; }
        }

        public Skill SkillConfig
        {
            get { return skillConfig; }
        }

        /// <summary>
        /// Without an effect config the skill keeps an empty effect list, so executing it applies
        /// nothing but still fires the surrounding events.
        /// </summary>
        public CombatSkill(CombatActor owner, Skill sc, Config.SkillEffect sec)
        {
            this.owner = owner;
            this.skillConfig = sc;
            this.skillEffects = new List<SkillEffect>(5);
            if (sec == null)
            {
                return;
            }
            const string effectNS = "SolriVio.RoundCombat";
            // Each entry's EffectType maps to the class
            // SolriVio.RoundCombat.SkillEffect<EffectType>. Names that resolve to no type are
            // skipped silently.
            foreach (Dictionary<string, object> d in sec.SkillEffects)
            {
                var effectType = (string)d["EffectType"];
                var type = string.Format("{0}.SkillEffect{1}", effectNS, effectType);
                // Type.GetType with a name lacking an assembly qualifier searches only the calling
                // assembly and the core library, so effect classes have to live in this assembly
                // to be found.
                Type t = Type.GetType(type);
                if (t == null)
                {
                    continue;
                }
                // The effect class needs a public constructor taking the entry dictionary and this
                // skill, as SkillEffect's does; otherwise CreateInstance throws.
                SkillEffect se = (SkillEffect)Activator.CreateInstance(t, d, this);
                if (se == null)
                {
                    continue;
                }
                skillEffects.Add(se);
            }
        }

        /// <summary>
        /// Returns the first effect whose EffectType matches exactly, or null when none does.
        /// </summary>
        public SkillEffect GetSkillEffect(string effectType)
        {
            foreach (SkillEffect item in skillEffects)
            {
                if (item.EffectType.Equals(effectType))
                {
                    return item;
                }
            }
            return null;
        }

        public void Dispose()
        {
            foreach (SkillEffect item in skillEffects)
            {
                item.Dispose();
            }
        }
    }

    public class CombatSkillActive : CombatSkill
    {
        public List<CombatActor> CastTargets { get; private set; }

        private List<Action> afterSkillEndCallbacks;

        public CombatSkillActive(CombatActor owner, Skill sc, Config.SkillEffect sec)
            : base(owner, sc, sec)
        {
            afterSkillEndCallbacks = new List<Action>();
        }

        /// <summary>
        /// Returns false and fires nothing when there are no targets. Otherwise the order is:
        /// prepare event, optional cast broadcast, effects in config order, per-target applied-end
        /// events, owner skill-end event, then the callbacks.
        /// </summary>
        public bool Execute(List<CombatActor> castTargets)
        {
            if (castTargets.Count == 0)
            {
                return false;
            }
            CastTargets = castTargets;

            // 执行技能
            afterSkillEndCallbacks.Clear();
            // The callback list was cleared just above, before any effect runs, so callbacks
            // registered by this cast's effects or events run once at its end and do not carry
            // over to the next cast.
            owner.FirePrepareSkillDamageEvent(SkillID);

            if (skillEffects != null)
            {
                // 2015-09-01: 对于不涉及伤害或治疗的技能, 在这里广播技能施放消息. (如Frisk等)
                var found = false;
                // A cast message goes out from here only when no effect is of type Damage, Cure or
                // Aura; with any of those present this method sends none.
                foreach (var e in skillEffects)
                {
                    if ("Damage".Equals(e.EffectType) ||
                        "Cure".Equals(e.EffectType) ||
                        "Aura".Equals(e.EffectType))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    List<string> targetUIDs = new List<string>(5);
                    foreach(var t in CastTargets)
                    {
                        targetUIDs.Add(t.UID);
                    }
                    Owner.CombatOb.SendCombatMessageToClient(
                        CombatCast.Build(Owner.UID, SkillID, targetUIDs)
                        );
                }

                foreach (SkillEffect se in skillEffects)
                {
                    se.ApplySkillEffect();
                }
            }

            foreach (var t in castTargets)
            {
                t.FireSkillAppliedEndEvent();
            }

            // 发出技能结束消息
            owner.FireSkillEndEvent(SkillID);

            // 开始调用技能结束回调函数
            foreach(var cb in afterSkillEndCallbacks)
            {
                // Null entries are skipped. A callback must not register another callback, since
                // changing the list during this foreach makes the enumerator throw.
                if (cb != null) cb();
            }

            return true;
        }

        /// <summary>
        /// Adds a callback for the current cast; anything added outside Execute is cleared when the
        /// next cast starts.
        /// </summary>
        public void RegisterSkillEndCallback(Action action)
        {
            afterSkillEndCallbacks.Add(action);
        }
    }

    public class CombatSkillPassive : CombatSkill
    {
        public CombatSkillPassive(CombatActor owner, Skill sc, Config.SkillEffect sec)
            : base(owner, sc, sec)
        {
        }

        /// <summary>
        /// Applies every effect in config order with no targets and no events, and always returns
        /// true.
        /// </summary>
        public bool Execute()
        {
            if (skillEffects != null)
            {
                foreach (SkillEffect se in skillEffects)
                {
                    se.ApplySkillEffect();
                }
            }
            return true;
        }
    }
}
