/*
 * Plays one attack of a combo. The constructor reads the action data and splits each target's
 * damage and extra damage into one slice per attack point configured for the attack animation.
 * Startup may turn the attacker toward the first target, then plays the attack animation. Its
 * events pass through ForwardPlayingByAnimationEvent to spawn effects, deal the next slice, start
 * dodges, drive the camera, play sounds and start or end scene effects. damageIndex picks the
 * slice for each hit event, and the attack animation's last frame finishes the action and hands
 * control back to the owning combo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActionAttack : ActorAction
    {
        private const string defaultDamageAniAlias = "Damage";
        private const string dieAniAlias = "Die";
        private const string dodgeAniAlias = "Dodge";
        /// <summary>
        /// Playback speed for the attack animation; it stays 1 unless the data has a "speed" entry
        /// that Convert.ToSingle accepts.
        /// </summary>
        private float speed = 1.0f;

        private string attackAniAlias;  //攻击动作别名
        /// <summary>
        /// Total damage per target UID as read from the data. The extra-damage map must hold every
        /// key this one has, or the split below throws.
        /// </summary>
        private Dictionary<string, int> originDamageInfo;
        /// <summary>
        /// For each target, one damage slice per attack point, filled by RedistributeDamageValue
        /// and read by hit events through damageIndex.
        /// </summary>
        private Dictionary<string, int[]> damageInfo;
        private Dictionary<string, int> originExtraDamageInfo;
        private Dictionary<string, int[]> extraDamageInfo;

        /// <summary>
        /// Number of hit events handled so far. It is the index of the next slice and rises once
        /// per event, not once per target.
        /// </summary>
        private int damageIndex;
        /// <summary>
        /// Number of configured attack points, or 0 when none are configured and a single default
        /// slice is used.
        /// </summary>
        private int attackPointCount;
        /// <summary>
        /// Effect copies spawned for every target after the first. Their events other than the last
        /// frame are not forwarded, so each hit, sound or camera event fires once rather than once
        /// per target.
        /// </summary>
        private List<GameObject> ignoredEffects;

        /// <summary>
        /// These four flags default to false and are set only when the matching key is present in
        /// the data.
        /// </summary>
        private bool firstActionInCombo;
        private bool lastActionInCombo;
        private bool firstAttackInCombo;
        private bool lastAttackInCombo;

        //唯一一个所属ActionComboAttack对象
        private ActionComboAttack ownerComboAction;

        //参数1、攻击方角色UID
        //参数2、被攻击目标列表：<目标角色UID, 伤害数值>
        //参数3、攻击动画别名
        //参数4、播放速度：非必须
        public ActionAttack(Dictionary<string, object> actionData, CombatScenarioPlayer player, ActionComboAttack ownerComboAction)
                                                    : base(actionData, player)
        {
            // The owner combo receives camera, sound, scene-effect and dodge requests, and is told
            // to update when this attack ends.
            this.ownerComboAction = ownerComboAction;
            this.ignoredEffects = new List<GameObject>();

            // "damage", "extraDamage" and "animation" are required; a missing key or a different
            // value type throws here.
            this.originDamageInfo = (Dictionary<string, int>)actionData["damage"];
            this.originExtraDamageInfo = (Dictionary<string, int>)actionData["extraDamage"];
            this.attackAniAlias = (string)actionData["animation"];

            if (actionData.ContainsKey("speed"))
            {
                speed = System.Convert.ToSingle(actionData["speed"]);
            }

            if (actionData.ContainsKey("lastAttackInCombo"))
            {
                lastAttackInCombo = (bool)actionData["lastAttackInCombo"];
            }

            if (actionData.ContainsKey("firstAttackInCombo"))
            {
                firstAttackInCombo = (bool)actionData["firstAttackInCombo"];
            }

            if (actionData.ContainsKey("firstActionInCombo"))
            {
                firstActionInCombo = (bool)actionData["firstActionInCombo"];
            }

            if (actionData.ContainsKey("lastActionInCombo"))
            {
                lastActionInCombo = (bool)actionData["lastActionInCombo"];
            }

            // Runs in the constructor, so the split exists before any animation event can read
            // damageInfo.
            RedistributeDamageValue();
        }

        public override void Startup()
        {
            DidActionStartup();

            // Only the first action of a combo turns the attacker toward a target: the first key
            // of damageInfo. This is skipped when there are no targets.
            if (firstActionInCombo)
            {
                string firstActorUid = damageInfo.Keys.FirstOrDefault();
                if (firstActorUid != null)
                {
                    CombatActor firstActor = Player.GetCombatActorByActorUID(firstActorUid);
                    CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);

                    actor.LookAt(firstActor.Position);
                }
            }

            PlayAttackAni();
        }

        public override void Update()
        {

        }

        public override void PreloadResource()
        {
            DidPreloadResourceStart();

            DidResourcePreloaded();
        }

        public override void Dispose()
        {
            ignoredEffects.Clear();
        }

        /// <summary>
        /// With no configured points attackPointCount is 0, so this is always true. With three
        /// points it becomes true after the third hit event.
        /// </summary>
        public bool IsLastAttackPoint()
        {
            return damageIndex >= attackPointCount;
        }

        private void RedistributeDamageValue()
        {
            damageInfo = new Dictionary<string, int[]>();
            extraDamageInfo = new Dictionary<string, int[]>();

            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);

            //取攻击点配置
            List<int> defaultSigmetAttackPoints = null;
            List<int> attackPoints = null;
            CharacterAnimations animations = actor.Model.GetComponent<CharacterAnimations>();
            // The attack alias is mapped to the actual animation name, which is the key into the
            // attack-point config.
            string actualAniName = animations[attackAniAlias];
            AttackPointsConfig config = actor.Model.GetComponent<AttackPointsConfig>();
            if (config != null)
            {
                defaultSigmetAttackPoints = config[actualAniName];
            }

            //当没有配置攻击点或配置攻击点为0个时，以默认值分配伤害
            if (defaultSigmetAttackPoints == null || defaultSigmetAttackPoints.Count == 0)
            {
                // Without a config, the whole damage lands on one hit as a single 100 percent
                // point.
                attackPoints = new List<int>();
                attackPoints.Add(100);

                attackPointCount = 0;
            }
            else
            {
                attackPoints = new List<int>(defaultSigmetAttackPoints);

                attackPointCount = attackPoints.Count;
            }

            foreach (KeyValuePair<string, int> pair in originDamageInfo)
            {
                int damage = pair.Value;
                int extraDamage = originExtraDamageInfo[pair.Key];
                int[] divDamage = new int[attackPoints.Count];
                int[] divExtraDamage = new int[attackPoints.Count];

                // Each point except the last gets its rounded percentage of the total. Math.Round
                // rounds halves to even, so 2.5 becomes 2.
                for (int i = 0; i < attackPoints.Count - 1; i++)
                {
                    divDamage[i] = (int)Math.Round(attackPoints[i] * 0.01f * damage);
                    divExtraDamage[i] = (int)Math.Round(attackPoints[i] * 0.01f * extraDamage);
                }

                // The last slot is still 0 here, so Sum covers only the earlier slices and the
                // last slice takes the remainder, keeping the sum equal to the total. With points
                // 30, 30, 40 and damage 101, the slices are 30, 30 and 41; the last point's own
                // percentage is never used.
                divDamage[divDamage.Length - 1] = damage - divDamage.Sum();
                divExtraDamage[divExtraDamage.Length - 1] = extraDamage - divExtraDamage.Sum();

                damageInfo.Add(pair.Key, divDamage);
                extraDamageInfo.Add(pair.Key, divExtraDamage);
            }
        }

        /// <summary>
        /// Events before the last frame are forwarded. The last frame marks the action finished,
        /// resets the attacker's animation if this is the combo's last action, and then asks the
        /// owner combo to update.
        /// </summary>
        private void AttackAnimationTrigger(string actorUID, AnimationEventBase e)
        {
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                ForwardPlayingByAnimationEvent(e);
                return;
            }

            DidActionFinished();

            if (lastActionInCombo)
            {
                CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
                actor.ResetAnimation();
            }

            ownerComboAction.UpdateImmediately();
        }

        /// <summary>
        /// Only the first matching event type is handled. Hit and dodge events are skipped while
        /// damageInfo is null.
        /// </summary>
        private void ForwardPlayingByAnimationEvent(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerAttackEffectEvent(e))
            {
                string effectName = (e as AnimationEventEffect).effect;
                PlayAttackEffect(effectName);
            }
            else if (AnimationEventHelper.TriggerDamageEffectEvent(e))
            {
                string effectName = (e as AnimationEventEffect).effect;
                PlayDamageEffect(effectName);
            }
            else if (AnimationEventHelper.TriggerHpEvent(e) && damageInfo != null)
            {
                string damageAniAlias = (e as AnimationEventHp).hpAnimation;
                PlayDamageAni(damageAniAlias);
            }
            else if (AnimationEventHelper.TriggerDodgeAnimationEvent(e) && damageInfo != null)
            {
                PlayDodgeAnimation(e);
            }
            else if (AnimationEventHelper.TriggerCameraAnimationEvent(e))
            {
                string camAniName = (e as AnimationEventCamera).animation;
                GameObject ownerObject = ownerComboAction.GetCameraAnimationOwner(camAniName);
                // A clip that is already playing is stopped first, so it restarts instead of
                // continuing.
                if (ownerObject.animation.IsPlaying(camAniName))
                {
                    ownerObject.animation.Stop();
                }
                ownerObject.animation.Play(camAniName);

                CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);

                // Camera rotate animations set either the reset flag or the trigger flag on the
                // owner combo. The look-at target becomes the first target's model for target
                // rotations and the attacker's model otherwise.
                CombatCameraLookat lookAt = Player.gameObject.GetComponentInChildren<CombatCameraLookat>();

                //目标注视旋转标记
                //非目标注视旋转标记
                if (CommonUtils.IsCameraRotateAnimation(camAniName))
                {
                    if (CommonUtils.IsCameraRotateResetAnimation(camAniName))
                    {
                        ownerComboAction.IsCameraRotateReset = true;
                    }
                    else
                    {
                        ownerComboAction.IsTriggerCameraRotate = true;
                    }

                    if (CommonUtils.IsCameraTargetRotateAnimation(camAniName))
                    {
                        string firstActorUid = damageInfo.Keys.FirstOrDefault();
                        CombatActor firstActor = Player.GetCombatActorByActorUID(firstActorUid);
                        lookAt.target = firstActor.Model.transform;
                    }
                    else
                    {
                        lookAt.target = actor.Model.transform;
                    }
                }
            }
            else if (AnimationEventHelper.TriggerSoundEvent(e))
            {
                string sound = (e as AnimationEventSound).sound;
                ownerComboAction.PlayAudioClip(sound);
            }
            else if (AnimationEventHelper.TriggerSceneEffectStartEvent(e))
            {
                string sceneEffectName = (e as AnimationEventSceneEffect).sceneEffect;
                // The start callback ignores the scene effect's last frame, while the end callback
                // lets the last frame stop and hide it.
                ownerComboAction.StartSceneEffect(sceneEffectName, SceneEffectStartAnimationTrigger);
            }
            else if (AnimationEventHelper.TriggerSceneEffectEndEvent(e))
            {
                string sceneEffectName = (e as AnimationEventSceneEffect).sceneEffect;
                ownerComboAction.EndSceneEffect(sceneEffectName, EffectAnimationTrigger);
            }
        }

        private void PlayAttackAni()
        {
            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
            actor.PlayAnimation(attackAniAlias, AttackAnimationTrigger, speed);
        }

        private void PlayAttackEffect(string effectName)
        {
            // The owner's effect object is used only to check that the effect exists and whether
            // it moves along a line; the visible copies come from AttachEffectToActor.
            GameObject effectOb = ownerComboAction.GetEffectOb(effectName);
            if (effectOb == null)
            {
                return;
            }

            EffectLineMove move = effectOb.GetComponent<EffectLineMove>();
            if (move == null)
            {
                // A non-moving effect is attached once to the attacker, whatever the number of
                // targets.
                ownerComboAction.AttachEffectToActor(ActorUID, effectName, EffectAnimationTrigger);
            }
            else
            {
                CombatActor srcActor = Player.GetCombatActorByActorUID(ActorUID);

                int index = 0;
                foreach (string actorUid in damageInfo.Keys)
                {
                    CombatActor destActor = Player.GetCombatActorByActorUID(actorUid);

                    // A moving effect gets one copy per target. Each copy flies from the attacker
                    // to the target, or to the target's dodge-source transform when that target is
                    // dodging.
                    effectOb = ownerComboAction.AttachEffectToActor(ActorUID, effectName, AttackEffectAnimationTrigger);
                    move = effectOb.GetComponent<EffectLineMove>();

                    if (index != 0)
                    {
                        ignoredEffects.Add(effectOb);
                    }

                    Transform dest;
                    if (!destActor.IsDodging)
                    {
                        dest = destActor.Model.transform;
                        move.SetStartEnd(srcActor.Model.transform, dest);
                    }
                    else
                    {
                        dest = destActor.SrcDodgeTransform;
                        move.SetStartEnd(srcActor.Model.transform, dest, true);
                    }

                    index++;
                }
            }
        }

        private void PlayDamageEffect(string effectName)
        {
            int index = 0;
            GameObject effectOb;
            // One copy is attached to each target. It is moved to the "Invisible" layer when the
            // target is dodging and the mount info for its model asks to hide on dodge.
            foreach (string actorUid in damageInfo.Keys)
            {
                effectOb = ownerComboAction.AttachEffectToActor(actorUid, effectName, DamageEffectAnimationTrigger);

                //If target is dodging, and the special effect component is not null, then hide it.
                CombatActor destActor = Player.GetCombatActorByActorUID(actorUid);
                EffectMountInfo component = effectOb.GetComponent<EffectMountInfo>();
                if (destActor.DodgeFlag && component != null && component[destActor.Model.name] != null && component[destActor.Model.name].hideWhenDodge)
                {
                    CommonUtils.SetLayer(effectOb, "Invisible");
                }

                if (index != 0)
                {
                    ignoredEffects.Add(effectOb);
                }

                index++;
            }
        }

        /// <summary>
        /// Every copy passes its last frame, so each one is stopped and hidden, but other events
        /// come through only from the first copy.
        /// </summary>
        private void AttackEffectAnimationTrigger(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerLastFrameEvent(e) || !ignoredEffects.Contains(e.gameObject))
            {
                EffectAnimationTrigger(e);
            }
        }
        
        private void DamageEffectAnimationTrigger(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerLastFrameEvent(e) || !ignoredEffects.Contains(e.gameObject))
            {
                EffectAnimationTrigger(e);
            }
        }

        private void EffectAnimationTrigger(AnimationEventBase e)
        {
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                ForwardPlayingByAnimationEvent(e);
                return;
            }

            // A line-moving effect stays active until its end animation has played.
            EffectLineMove move = e.gameObject.GetComponent<EffectLineMove>();
            if (move != null && !move.EndAnimationPlayed)
                return;

            Animation ani = e.gameObject.GetComponent<Animation>();
            // The effect is stopped and deactivated rather than destroyed.
            ani.Stop();
            e.gameObject.SetActive(false);
        }

        /// <summary>
        /// Skips the last frame so a started scene effect stays visible until its end event. Other
        /// events go through EffectAnimationTrigger, which forwards them.
        /// </summary>
        private void SceneEffectStartAnimationTrigger(AnimationEventBase e)
        {
            if (AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                return;
            }

            EffectAnimationTrigger(e);
        }

        private void PlayDamageAni(string damageAniAlias)
        {
            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);

            // A null or empty alias from the hit event falls back to "Damage".
            if (damageAniAlias == null || damageAniAlias.Length == 0)
            {
                damageAniAlias = defaultDamageAniAlias;
            }

            foreach (KeyValuePair<string, int[]> pair in damageInfo)
            {
                string actorUID = pair.Key;
                int[] divdamage = pair.Value;
                int[] extraDamageDivdamage = extraDamageInfo[pair.Key];
                CombatActor target = Player.GetCombatActorByActorUID(actorUID);

                // Dodging targets take no damage here; PlayDodgeAnimation handles them on the
                // dodge event.
                if (target.DodgeFlag)
                    continue;

                int damage = 0;
                int extraDamage = 0;
                // If the animation fires more hit events than there are configured points, the
                // extra hits deal 0 and log a warning. With two points, for example, the third hit
                // event reads past the slices.
                if (damageIndex < divdamage.Length)
                {
                    damage = divdamage[damageIndex];
                    extraDamage = extraDamageDivdamage[damageIndex];
                }
                else
                {
                    OlympusDebug.LogWarning("Scenario", string.Format("Animation {0}'s attack points config error! Please check AttackPoints config!", actor.GetAnimationNameByAlias(attackAniAlias)));
                }

                //计算是否反转角色
                var direction = target.Position - actor.Position;
                Vector3 v1 = new Vector3(direction.x, 0, direction.z);
                Vector3 actorForward = actor.Model.transform.forward;
                Vector3 v2 = new Vector3(actorForward.x, 0, actorForward.z);
                // The angle is measured on the horizontal plane between the attacker-to-target
                // direction and the attacker's forward. Under 90 degrees the target is in front,
                // so it turns to face the attacker: a target straight ahead gives 0 and turns,
                // while one directly behind gives 180 and keeps its facing.
                var angle = Vector3.Angle(v1, v2);

                if (angle < 90)
                {
                    target.LookAt(actor.Position);
                }

                //播放发飘动画
                string ani = actor.GetAnimationNameByAlias(attackAniAlias);
                // The back-bone animation is chosen from the attack animation name and the 1-based
                // hit number.
                string alias = CommonUtils.GetBackBoneAnimationName(ani, damageIndex + 1);
                target.PlayBackBoneAnimation(alias);

                #region 播放受创动画，扣血，播放死亡动画
                //播放受创动画
                target.SubHp(damage, actor.UID);
                //额外伤害值（主要用来增加怒气）
                Player.FireActorReceivedExtraDamageEvent(actor.UID, extraDamage);
                //如果最后一击造成目标死亡，那么目标在播放受创动画时不会重置动作，实现保持受创动作状态
                if (target.IsDead && lastAttackInCombo && damageIndex == divdamage.Length - 1)
                {
                    // The death animation and died event come only on the combo's last attack and
                    // its last slice. Other hits on a dead target still play the damage animation.
                    target.PlayAnimation(dieAniAlias, DeathAnimationTrigger, 1.0f);
                    Player.FireActorDiedEvent(target.UID);
                }
                else
                {
                    // The fallback reassigns damageAniAlias, so later targets in the loop also use
                    // "Damage".
                    if (!target.HasAnimation(damageAniAlias))
                    {
                        damageAniAlias = defaultDamageAniAlias;
                    }

                    target.PlayAnimation(damageAniAlias, DamageOrDodgeAnimationTrigger, 1.0f);
                    // Block, immunity and absorb events fire once per target, on the first hit of
                    // the combo's first attack.
                    if (firstAttackInCombo && damageIndex == 0)
                    {
                        if (target.BlockFlag)
                        {
                            Player.FireActorBlockEvent(actorUID);
                        }
                        if (target.MagicImmuneFlag)
                        {
                            Player.FireActorMagicImmuneEvent(actorUID);
                        }
                        if (target.PhysicalImmuneFlag)
                        {
                            Player.FireActorPhysicalImmuneEvent(actorUID);
                        }
                        if (target.AbsorbDamageFlag)
                        {
                            Player.FireActorAbsorbDamageEvent(actorUID);
                        }
                    }
                }
                #endregion
            }

            // Advances after all targets, even when every target dodged, so the next hit event
            // takes the next slice.
            damageIndex++;
        }

        private void PlayDodgeAnimation(AnimationEventBase e)
        {
            // For each dodging target, this raises the dodge event and appends a new dodge action
            // to the owner combo, naming the target as "source" and the attacker as "from".
            foreach (string targetUID in damageInfo.Keys)
            {
                CombatActor target = Player.GetCombatActorByActorUID(targetUID);
                if (!target.DodgeFlag)
                    continue;
                
                Player.FireActorDodgeEvent(targetUID);

                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("action", "dodge");
                data.Add("source", targetUID);
                data.Add("from", ActorUID);
                ActionDodge dodgeAction = new ActionDodge(data, Player);
                ownerComboAction.AppendDodgeAction(dodgeAction);
                
                OlympusDebug.Log("Scenario", string.Format("({0}/{1})触发闪避", target.Name, target.UID));
            }
        }

        private void DamageOrDodgeAnimationTrigger(string actorUID, AnimationEventBase e)
        {
            var actor = Player.GetCombatActorByActorUID(actorUID);

            // Only the last frame matters here: the target's animation is reset, and its other
            // events are not forwarded.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
                return;

            //动作结束重置动作
            actor.ResetAnimation();
        }

        private void DeathAnimationTrigger(string actorUID, AnimationEventBase e)
        {
            // Events before the last frame are forwarded, as for the attacker. At the end, the
            // dead target's model is hidden.
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
            {
                ForwardPlayingByAnimationEvent(e);
                return;
            }
            
            CombatActor actor = Player.GetCombatActorByActorUID(actorUID);
            actor.HideModel();
        }
    }
}
