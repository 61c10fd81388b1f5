/*
 * Plays a charge-up combo, named SkillCharge or NormalCharge depending on isUniqueSkill.
 * PreloadResource must run first, because it sets isComboAniExist when the actor's
 * CharacterAnimations defines that combo. If the combo exists, preloading, Startup and Update
 * defer to ActionCombo, and the actor turns toward the target. If it does not exist, preloading
 * signals start and completion at once and the first Update finishes the action without playing
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class ActionComboCharge : ActionCombo
    {
        private string targetUID;
        private bool isUniqueSkill;
        private bool isComboAniExist = false;
        private string comboAni;

        private const string skillCharge = "SkillCharge";
        private const string normalCharge = "NormalCharge";

        public ActionComboCharge(Dictionary<string, object> actionData, CombatScenarioPlayer player)
            : base(actionData, player)
        {
            // The target is only used to turn the actor toward it when the combo plays.
            this.targetUID = (string)actionData["target"];
            this.isUniqueSkill = (bool)actionData["isUniqueSkill"];
            if (this.isUniqueSkill)
            {
                // The combo name is chosen by the constructor, overwriting any name set by the
                // base constructor.
                this.comboName = ActionComboCharge.skillCharge;
            }
            else
            {
                this.comboName = ActionComboCharge.normalCharge;
            }
        }

        public override void Startup()
        {
            base.Startup();

            if (this.isComboAniExist)
            {
                CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
                CombatActor targetActor = Player.GetCombatActorByActorUID(this.targetUID);
                actor.LookAt(targetActor.Position);
                OlympusDebug.Log("Scenario", string.Format("({0}/{1}/{2})播放蓄力组合动作{3}.",
                                                            actor.Name,
                                                            actor.UID,
                                                            actor.Model.name,
                                                            this.comboName));
            }

        }

        public override void Update()
        {
            if (this.isComboAniExist)
            {
                base.Update();
            }
            else
            {
                // Without the combo there are no child actions, so the action is reported finished
                // on its first update.
                DidActionFinished();
            }
        }

        public override void PreloadResource()
        {
            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            if (actor == null)
            {
                // With no actor, the method returns without signalling either preload callback.
                return;
            }
            
            var ca = actor.Model.GetComponent<CharacterAnimations>();
            var animations = ca.GetComboAnimations(this.comboName);
            if (animations != null)
            {
                this.isComboAniExist = true;
            }

            if (this.isComboAniExist)
            {
                base.PreloadResource();
            }
            else
            {
                // Both callbacks are called in order, so the action counts as preloaded while
                // loading nothing.
                DidPreloadResourceStart();
                DidResourcePreloaded();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void DidComboFinished()
        {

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
            float speed;
            for (int i = 0; i < aniAliases.Count; ++i)
            {
                string aniAlias = aniAliases[i];
                // A missing speed defaults to 1.0, as in the attack combo. Charge children carry
                // no damage data.
                speed = i < speeds.Count ? speeds[i] : 1.0f;
                var actionData = new Dictionary<string, object>();
                actionData["action"] = "charge";
                actionData["source"] = this.ActorUID;
                actionData["animation"] = aniAlias;
                actionData["speed"] = speed;
                var charge = new ActionCharge(actionData, Player, this);
                this.childActions.Add(charge);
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

            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            // Only the attacker's distinct combo aliases are loaded, skipping ones it already has
            // or that have no resolvable name.
            var aniTobeLoaded = new List<string>();
            foreach (string alias in comboAnis)
            {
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

            var ret = new Dictionary<string, List<string>>();
            // Unlike the attack combo, the attacker always gets an entry, even when its list is
            // empty.
            ret.Add(this.ActorUID, aniTobeLoaded);
            return ret;
        }
    }
} // end of namespace SolriVio.Client.Olympus
