/*
 * Plays one attack combo from the attacking actor to every target in damageInfo. Startup records
 * each target's expected final HP. GenerateChildActions splits each target's damage into one
 * ActionAttack per combo animation, using the animation's attack-point percentages. Update
 * advances any dodge actions that were appended while the combo runs. When the combo finishes,
 * DidComboFinished sets each target's HP to the recorded value. The two Get…TobeLoaded methods
 * list the attacker's and targets' animations and sounds to preload before play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class ActionComboAttack : ActionCombo
    {
        /// <summary>
        /// Maps each target actor UID to the total normal damage this combo deals to it. Its keys
        /// also decide which actors are highlighted, checked and given preloaded animations.
        /// </summary>
        private Dictionary<string, int> damageInfo;
        /// <summary>
        /// Extra damage per target UID. Every key of damageInfo must also be a key here, because it
        /// is read with the indexer and a missing key throws.
        /// </summary>
        private Dictionary<string, int> extraDamageInfo;

        /// <summary>
        /// Expected HP of each target after the combo. It is filled in Startup and compared against
        /// the actual HP in DidComboFinished.
        /// </summary>
        private Dictionary<string, int> targetHps;

        /// <summary>
        /// Dodge actions added through AppendDodgeAction. While any remain, neither canFinishCombo
        /// nor CanDispose will succeed.
        /// </summary>
        private List<ActionDodge> dodgeActions;

        private const string defaultDamageAniAlias = "Damage";
        private const string dieAniAlias = "Die";
        private const string dodgeAniAlias = "Dodge";

        /// <summary>
        /// These are set from outside and read only in canFinishCombo. They decide whether
        /// finishing also waits for effects and for the base class's own check.
        /// </summary>
        public bool IsTriggerCameraRotate { private get; set; }
        public bool IsCameraRotateReset { private get; set; }

        public ActionComboAttack(Dictionary<string, object> actionData, CombatScenarioPlayer player)
            : base(actionData, player)
        {
            // Direct casts: both keys must be present in actionData and hold Dictionary<string,
            // int> values, or construction throws.
            this.damageInfo = (Dictionary<string, int>)actionData["damageInfo"];
            this.extraDamageInfo = (Dictionary<string, int>)actionData["extraDamageInfo"];

            this.targetHps = new Dictionary<string, int>();
            this.dodgeActions = new List<ActionDodge>();
        }

        public override void Startup()
        {
            base.Startup();
            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            // The totals are reset before the loop below adds to them, so a replayed combo does
            // not add onto the previous run's sums.
            actor.TotalComboDamage = 0;
            actor.TotalComboExtraDamage = 0;

            OlympusDebug.Log("Scenario", string.Format("({0}/{1}/{2})播放攻击组合动作{3}.",
                                                       actor.Name,
                                                       actor.UID,
                                                       actor.Model.name,
                                                       this.comboName));
            foreach (var pair in this.damageInfo)
            {
                CombatActor targetActor = Player.GetCombatActorByActorUID(pair.Key);
                targetActor.setHpBarDisplay(true);
                targetActor.SetHighlight(true);
                // The value is clamped at zero. For example, Hp 40 and damage 55 gives an expected
                // HP of 0, not -15.
                this.targetHps[pair.Key] = Math.Max(0, targetActor.Hp - pair.Value);

                actor.TotalComboDamage += pair.Value;
                actor.TotalComboExtraDamage += this.extraDamageInfo[pair.Key];

                OlympusDebug.Log("Scenario", string.Format("({0}/{1})即将受到伤害：{2}.",
                                                           targetActor.Name,
                                                           targetActor.UID,
                                                           pair.Value));
            }
        }

        public override void Update()
        {
            // Finished dodges are gathered first and removed after the loop, because removing from
            // dodgeActions inside its own foreach would throw.
            var tempList = new List<ActionDodge>();
            foreach (var action in this.dodgeActions)
            {
                // A dodge can go ResourcePreloaded to Startup to Finished within one frame, since each
                // check sees the state the previous one left.
                if (action.CurrentState == ActionState.ResourcePreloaded)
                {
                    action.Startup();
                }

                if (action.CurrentState == ActionState.Startup)
                {
                    action.Update();
                }

                if (action.CurrentState == ActionState.Finished)
                {
                    tempList.Add(action);
                }
            }

            if (tempList.Count > 0)
            {
                // RemoveAll with Contains is quadratic, but both lists only hold the dodges active
                // in this combo.
                dodgeActions.RemoveAll(a => tempList.Contains(a));
            }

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

        public override bool CanDispose()
        {
            if (!base.CanDispose())
            {
                return false;
            }

            // Pending dodges keep the combo alive even once the base class would allow disposal.
            if (this.dodgeActions.Count > 0)
            {
                return false;
            }

            // While the combo still updates, disposal also waits until the current child's
            // animation, found by childActionIndex, has stopped playing.
            if (this.needUpdate())
            {
                CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
                var ca = actor.Model.GetComponent<CharacterAnimations>();
                var animations = ca.GetComboAnimations(this.comboName);
                OlympusDebug.Assert(animations != null);
                var aniAliases = animations.animationAliases;
                string aniAlias = aniAliases[this.childActionIndex];
                if (actor.IsPlaying(aniAlias))
                {
                    return false;
                }
            }

            return true;
        }

        public void AppendDodgeAction(ActionDodge action)
        {
            this.dodgeActions.Add(action);
            // The new dodge is stepped at once rather than on the next frame. This also runs this
            // combo's own base.Update.
            this.Update();
        }

        protected override bool canFinishCombo()
        {
            foreach (var childAction in this.childActions)
            {
                ActionAttack attack = childAction as ActionAttack;
                // Every child must have reached its last attack point. Children made by
                // GenerateChildActions here are all ActionAttack, which the `as` cast relies on.
                if (!attack.IsLastAttackPoint())
                {
                    return false;
                }
            }

            if (this.dodgeActions.Count > 0)
            {
                return false;
            }

            // Effects and the base finishing check are only consulted when a camera rotation was
            // triggered and not yet reset. Otherwise the two checks above are enough.
            if (this.IsTriggerCameraRotate && (this.IsCameraRotateReset == false))
            {
                if (!this.IsAllEffectsPlayed() || !base.canFinishCombo())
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
            foreach (var pair in this.damageInfo)
            {
                CombatActor targetActor = Player.GetCombatActorByActorUID(pair.Key);
                targetActor.SetHighlight(false);
                // The difference is passed to SubHp. For example, Hp 40 against an expected 30
                // gives SubHp(10), and Hp 25 against 30 gives SubHp(-5).
                if (targetActor.Hp != this.targetHps[pair.Key])
                {
                    targetActor.SubHp(targetActor.Hp - this.targetHps[pair.Key]);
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
            var points = animations.attackPoints;
            var focusOnTarget = animations.focusOnTarget;

            // A wrong sum is only logged. The last attack point below still absorbs whatever
            // remains, so each target's total damage is delivered in full.
            if (points != null && points.Sum() != 100)
            {
                OlympusDebug.LogWarning("Scenario", string.Format("{0}'s combo {1} config error, total attack points not equal to 100!",
                    ca.gameObject.name, this.comboName));
            }

            // firstAttackPoint and lastAttackPoint are the first and last animations with a
            // positive share, or -1 when no points are configured.
            int firstAttackPoint = points != null ? points.FindIndex(x => x > 0) : -1;
            int lastAttackPoint = points != null ? points.FindLastIndex(x => x > 0) : -1;

            var grids = new List<Dictionary<string, int>>();
            var gridsExtra = new List<Dictionary<string, int>>();

            // 计算各个动作应该受到几次伤害
            for (int i = 0; i < aniAliases.Count; ++i)
            {
                Dictionary<string, int> dic = new Dictionary<string, int>();
                Dictionary<string, int> dicExtra = new Dictionary<string, int>();
                // Animations past the end of the points list get a zero share.
                int point = points != null && i < points.Count ? points[i] : 0;
                foreach(var kvp in damageInfo)
                {
                    if (i != lastAttackPoint)
                    {
                        // Each share is rounded with Math.Round, which rounds midpoints to even.
                        // For example, damage 7 with points [33,33,34] gives 2 and 2 for the first
                        // two animations.
                        dic.Add(kvp.Key, (int)Math.Round(kvp.Value * point * 0.01));
                        dicExtra.Add(kvp.Key, (int)Math.Round(this.extraDamageInfo[kvp.Key] * point * 0.01));
                    }
                    else
                    {
                        // The last attack point takes the remainder instead of its own rounded
                        // share. Continuing the example, it gets 7 - (2 + 2) = 3, so the
                        // per-target sum matches damageInfo exactly.
                        int damage = grids.Select(d => d[kvp.Key]).Sum();
                        dic.Add(kvp.Key, kvp.Value - damage);

                        damage = gridsExtra.Select(d => d[kvp.Key]).Sum();
                        dicExtra.Add(kvp.Key, this.extraDamageInfo[kvp.Key] - damage);
                    }
                }
                grids.Add(dic);
                gridsExtra.Add(dicExtra);
            }

            float speed;
            for (int i = 0; i < aniAliases.Count; ++i)
            {
                string aniAlias = aniAliases[i];
                // A missing speed defaults to 1.0. For example, speeds [1.5] with three animations
                // gives 1.5, 1.0 and 1.0.
                speed = i < speeds.Count ? speeds[i] : 1.0f;
                var actionData = new Dictionary<string, object>();
                actionData["action"] = "attack";
                actionData["source"] = this.ActorUID;
                actionData["animation"] = aniAlias;
                actionData["damage"] = grids[i];
                actionData["extraDamage"] = gridsExtra[i];
                actionData["speed"] = speed;
                actionData["focusOnTarget"] = focusOnTarget;
                // An animation can carry several flags at once. With a single animation, it is
                // both first and last in the combo.
                if (i == 0) actionData["firstActionInCombo"] = true;
                if (i == aniAliases.Count - 1) actionData["lastActionInCombo"] = true;
                if(i == firstAttackPoint) actionData["firstAttackInCombo"] = true;
                if (i == lastAttackPoint) actionData["lastAttackInCombo"] = true;
                var attack = new ActionAttack(actionData, Player, this);
                this.childActions.Add(attack);
            }
        }

        protected override Dictionary<string, List<string>> GetAnimationsTobeLoaded()
        {
            var comboAnis = new List<string>();
            foreach (string i in this.comboAniAliases)
            {
                if (comboAnis.Contains(i))
                {
                    continue;
                }

                comboAnis.Add(i);
            }

            var ret = new Dictionary<string, List<string>>();
            // The attacker needs its distinct combo aliases plus the base-bone alias of each one.
            var selfAniAliases = new List<string>(comboAnis);

            var aniAliases = new List<string>();
            // Every target gets the generic damage, die and dodge aliases, plus any combo-specific
            // damage animations added below without duplicates.
            aniAliases.Add(defaultDamageAniAlias);
            aniAliases.Add(dieAniAlias);
            aniAliases.Add(dodgeAniAlias);

            var backBoneAniAlias = new List<string>();

            var selfActor = Player.GetCombatActorByActorUID(this.ActorUID);
            var ca = selfActor.Model.GetComponent<CharacterAnimations>();
            var damageAni = selfActor.Model.GetComponent<DamageAnimationsConfig>();
            var attackPoints = selfActor.Model.GetComponent<AttackPointsConfig>();

            // 计算受自身动画影响的目标使用的动画
            foreach (string comboAni in comboAnis)
            {
                string baseBoneAni = CommonUtils.GetBaseBoneAnimationAlias(comboAni);
                selfAniAliases.Add(baseBoneAni);

                List<string> damageAnis = damageAni.GetDamageAnimations(comboAni);
                if (damageAnis != null)
                {
                    foreach (string ani in damageAnis)
                    {
                        if (aniAliases.Contains(ani))
                        {
                            continue;
                        }

                        aniAliases.Add(ani);
                    }
                }

                string backBoneAni = ca[comboAni];
                // Combos with no attack-point configuration add no back-bone effect animations.
                var apList = attackPoints[backBoneAni];
                if (apList == null)
                {
                    continue;
                }

                for (int i = 0; i < apList.Count; ++i)
                {
                    // Effect names are numbered from 1 per attack point. Three attack points
                    // produce GetBackBoneAnimationName(comboAni, 1) through (comboAni, 3).
                    string effectAni = CommonUtils.GetBackBoneAnimationName(comboAni, i + 1);
                    if (backBoneAniAlias.Contains(effectAni))
                    {
                        continue;
                    }

                    backBoneAniAlias.Add(effectAni);
                }                
            }

            // Dictionary.Add throws if a target UID equals the attacker's UID, so the attacker
            // must not appear as a key of damageInfo.
            ret.Add(this.ActorUID, selfAniAliases);
            foreach (string targetUID in damageInfo.Keys)
            {
                var aniForTarget = new List<string>(aniAliases);
                aniForTarget.AddRange(backBoneAniAlias);
                ret.Add(targetUID, aniForTarget);
            }

            Dictionary<string, List<string>> aniTobeLoaded = new Dictionary<string, List<string>>();
            foreach (var pair in ret)
            {
                string currentUID = pair.Key;
                CombatActor actor = Player.GetCombatActorByActorUID(currentUID);
                foreach (string alias in pair.Value)
                {
                    if (actor.HasAnimation(alias))
                    {
                        continue;
                    }

                    string aniName;
                    // Back-bone aliases come from the attacker's combo, so their file names are
                    // resolved through the attacker even when they are loaded onto a target.
                    if (CommonUtils.IsBackBoneAnimation(alias))
                    {
                        aniName = selfActor.GetAnimationNameByAlias(alias);
                    }
                    else
                    {
                        aniName = actor.GetAnimationNameByAlias(alias);
                    }

                    // Aliases already present on the actor, or with no resolvable name, are
                    // skipped. An actor with nothing to load gets no entry in the result.
                    if (aniName == null)
                    {
                        continue;
                    }

                    if (!aniTobeLoaded.ContainsKey(currentUID))
                    {
                        aniTobeLoaded.Add(currentUID, new List<string>());
                    }
                    aniTobeLoaded[currentUID].Add(aniName);
                }
            }

            return aniTobeLoaded;
        }

        protected override List<string> GetSoundsTobeLoaded()
        {
            List<string> ret = base.GetSoundsTobeLoaded();

            foreach (string targetUID in this.damageInfo.Keys)
            {
                CombatActor actor = Player.GetCombatActorByActorUID(targetUID);
                var animationSounds = actor.Model.GetComponent<AnimationSoundsConfig>();
                if (animationSounds == null)
                {
                    continue;
                }

                // Only the targets' die sounds are added here, skipping duplicates and any already
                // held in audioClips.
                List<string> sounds = animationSounds.GetSounds(dieAniAlias);
                if (sounds == null || sounds.Count == 0)
                {
                    continue;
                }

                foreach (string sound in sounds)
                {
                    if (ret.Contains(sound))
                    {
                        continue;
                    }

                    if (this.audioClips.ContainsKey(sound))
                    {
                        continue;
                    }

                    ret.Add(sound);
                }
            }

            return ret;
        }

    }
} // end of namespace SolriVio.Client.Olympus
