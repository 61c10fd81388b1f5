/*
 * Plays a heal combo and keeps target HP in step with the given totals. The constructor reads
 * cureInfo, which holds heal amounts keyed by target UID. Startup records each target's expected
 * HP in targetHps, so it must run before DidComboFinished reads that map. GenerateChildActions
 * splits every heal across the animation steps by the configured attackPoints percentages and
 * builds one ActionCure per step. canFinishCombo waits for each child's last cure event, then
 * DidComboFinished moves each target's HP onto its recorded value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Combo that plays heal animations, spreads each target's healing across them, and at the end
    /// forces each target's HP to the expected value.
    /// </summary>
    public class ActionComboCure : ActionCombo
    {
        /// <summary>
        /// Its keys decide which targets get a share in each step, an expected HP and a final
        /// correction.
        /// </summary>
        private Dictionary<string, int> cureInfo;
        /// <summary>
        /// Filled per target in Startup; a key absent here makes DidComboFinished throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> targetHps;

        public ActionComboCure(Dictionary<string, object> actionData, CombatScenarioPlayer player)
            : base(actionData, player)
        {
            // A missing key throws KeyNotFoundException, and a value of any other type throws
            // InvalidCastException.
            this.cureInfo = (Dictionary<string, int>)actionData["cureInfo"];
            this.targetHps = new Dictionary<string, int>();
        }

        public override void Startup()
        {
            base.Startup();

            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            OlympusDebug.Log("Scenario", string.Format("({0}/{1}/{2})播放回血组合动作{3}.",
                                                       actor.Name,
                                                       actor.UID,
                                                       actor.Model.name,
                                                       this.comboName));
            foreach (var pair in this.cureInfo)
            {
                CombatActor targetActor = Player.GetCombatActorByActorUID(pair.Key);
                // Expected HP is capped at MaxHp. Example: HP 90 of 100 healed by 30 gives 100.
                this.targetHps[pair.Key] = Math.Min(targetActor.MaxHp, targetActor.Hp + pair.Value);

                OlympusDebug.Log("Scenario", string.Format("({0}/{1})即将回复血量{2}.",
                                                           targetActor.Name,
                                                           targetActor.UID,
                                                           pair.Value));
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void PreloadResource()
        {
            base.PreloadResource();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override bool canFinishCombo()
        {
            // Returns false at the first child whose last cure event has not come; with no
            // children it returns true at once.
            foreach(var childAction in this.childActions)
            {
                // Every child built here is an ActionCure; any other type would give null and
                // throw.
                ActionCure cure = childAction as ActionCure;
                if (!cure.IsLastCureEvent())
                {
                    return false;
                }
            }

            return true;
        }

        protected override void DidComboFinished()
        {
            // 结算时根据后端返回血量校验客户端掉血。
            var actor = Player.GetCombatActorByActorUID(this.ActorUID);
            OlympusDebug.Log("Scenario", string.Format("({0}/{1})施放技能结束，开始核对血量。",
                                                       actor.Name,
                                                       actor.UID));
            foreach (var pair in this.cureInfo)
            {
                CombatActor targetActor = Player.GetCombatActorByActorUID(pair.Key);
                // Rounded per-step heals can drift from the total, so HP is moved by the
                // difference to the expected value.
                if (targetActor.Hp != this.targetHps[pair.Key])
                {
                    // The difference can be negative. Example: expected 100 with HP 97 calls
                    // AddHp(3); with HP 102 it calls AddHp(-2).
                    targetActor.AddHp(targetHps[pair.Key] - targetActor.Hp);
                }
                OlympusDebug.Assert(targetActor.Hp == targetHps[pair.Key]);
            }
        }

        protected override void GenerateChildActions()
        {
            // 生成子动作
            var actor = Player.GetCombatActorByActorUID(this.ActorUID);
            var ca = actor.Model.GetComponent<CharacterAnimations>();
            var animations = ca.GetComboAnimations(this.comboName);
            OlympusDebug.Assert(animations != null);

            var aniAliases = animations.animationAliases;
            var speeds = animations.speeds;
            // attackPoints serves as heal percentages per step; a null list gives every step
            // except the last 0.
            var points = animations.attackPoints;

            var grids = new List<Dictionary<string, int>>();

            // 计算各个动作应该使目标加血多少血量
            for (int i = 0; i < aniAliases.Count - 1; ++i)
            {
                Dictionary<string, int> dic = new Dictionary<string, int>();
                // Example: points [30] over three animations give 30 to step 0 and 0 to step 1,
                // which lies past the list's end.
                int point = points != null && i < points.Count ? points[i] : 0;
                foreach (var kvp in cureInfo)
                {
                    // Example: heal 50 with points 30/30/40 over three steps gives
                    // Math.Round(15.0) = 15 for steps 0 and 1, and the last step then takes 50 -
                    // 30 = 20.
                    dic.Add(kvp.Key, (int)Math.Round(kvp.Value * point * 0.01));
                }
                grids.Add(dic);
            }

            {
                // With a single animation the loop above is skipped, and this step takes the whole
                // heal.
                Dictionary<string, int> dic = new Dictionary<string, int>();
                // With no aliases this remainder grid is still added with the full heal, but the
                // loop below builds no child for it.
                foreach (var kvp in cureInfo)
                {
                    // The last step's own points entry is never read, so points 30/30/10 would
                    // still give it 20.
                    int damage = grids.Select(d => d[kvp.Key]).Sum();
                    dic.Add(kvp.Key, kvp.Value - damage);
                }
                grids.Add(dic);
            }

            float speed;
            // Child i takes grids[i], so the remainder grid goes to the last animation.
            for (int i = 0; i < aniAliases.Count; ++i)
            {
                string aniAlias = aniAliases[i];
                // Steps past the speeds list play at 1.0. Example: speeds [0.8] over two steps
                // give 0.8, then 1.0.
                speed = i < speeds.Count ? speeds[i] : 1.0f;
                var actionData = new Dictionary<string, object>();
                actionData["action"] = "cure";
                actionData["source"] = this.ActorUID;
                actionData["animation"] = aniAlias;
                actionData["cure"] = grids[i];
                actionData["speed"] = speed;
                if (i == aniAliases.Count - 1) actionData["lastActionInCombo"] = true;
                var cure = new ActionCure(actionData, Player, this);
                this.childActions.Add(cure);
            }
        }

        protected override Dictionary<string, List<string>> GetAnimationsTobeLoaded()
        {
            // Removes duplicate aliases while keeping first-seen order, so each animation is
            // requested once.
            var comboAnis = new List<string>();
            foreach (string i in this.comboAniAliases)
            {
                if (comboAnis.Contains(i))
                {
                    continue;
                }

                comboAnis.Add(i);
            }

            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            var aniTobeLoaded = new List<string>();
            foreach (string alias in comboAnis)
            {
                // Aliases already present on the caster, or with no resolved animation name, are
                // left out of the list.
                if (actor.HasAnimation(alias))
                {
                    continue;
                }

                string aniName = actor.GetAnimationNameByAlias(alias);
                if (aniName == null)
                {
                    continue;
                }

                aniTobeLoaded.Add(aniName);
            }

            // The caster's UID is the only key and is added even with an empty list; healed
            // targets get no animations preloaded.
            var ret = new Dictionary<string, List<string>>();
            ret.Add(this.ActorUID, aniTobeLoaded);
            return ret;
        }

    }
} // end of namespace SolriVio.Client.Olympus
