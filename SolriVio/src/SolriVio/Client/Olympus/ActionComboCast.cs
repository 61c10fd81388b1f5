/*
 * Builds and runs a cast combo. The constructor takes the target UID list from the action data,
 * and Startup turns the caster before play. GenerateChildActions reads the caster's combo config
 * and creates one ActionCast child per animation alias, in config order. GetAnimationsTobeLoaded
 * asks only for the caster's own animations, so no target animation is preloaded for a cast.
 * DidComboFinished does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Combo that plays a chain of cast animations toward a list of targets; it changes no HP
    /// itself.
    /// </summary>
    public class ActionComboCast : ActionCombo
    {
        private List<string> targetUIDs;

        public ActionComboCast(Dictionary<string, object> actionData, CombatScenarioPlayer player)
            : base(actionData, player)
        {
            // The as cast yields null instead of throwing when the entry holds another type; a
            // missing key still throws KeyNotFoundException.
            this.targetUIDs = actionData["targetUIDs"] as List<string>;
        }

        public override void Startup()
        {
            base.Startup();
            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            // A Boss gets its rotation reset instead of turning to a target.
            if (actor.CombatantType == CombatantType.BossSaTan)
            {
                actor.ResetRotation();
            }
            else
            {
                // Faces the first target that is not the caster; a self-only target list leaves
                // the facing as it was.
                foreach (string targetUID in targetUIDs)
                {
                    // Comparing with ActorUID keeps a caster that lists itself from turning toward
                    // its own position.
                    if (targetUID == this.ActorUID)
                    {
                        continue;
                    }

                    CombatActor targetActor = Player.GetCombatActorByActorUID(targetUID);
                    // The caster is turned toward the target's Position at startup.
                    actor.LookAt(targetActor.Position);
                    break;
                }                
            }

            OlympusDebug.Log("Scenario", string.Format("({0}/{1}/{2})播放施法组合动作{3}.",
                                                       actor.Name,
                                                       actor.UID,
                                                       actor.Model.name,
                                                       this.comboName));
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

        /// <summary>
        /// Left empty, so nothing on the targets is corrected when a cast combo ends.
        /// </summary>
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

            // Child order follows this alias list, and speeds is matched to it by index.
            var aniAliases = animations.animationAliases;
            var speeds = animations.speeds;
            float speed;
            for (int i = 0; i < aniAliases.Count; ++i)
            {
                string aniAlias = aniAliases[i];
                // Example: aliases [A, B, C] with speeds [1.5] give 1.5, 1.0, 1.0.
                speed = i < speeds.Count ? speeds[i] : 1.0f;
                var actionData = new Dictionary<string, object>();
                actionData["action"] = "cast";
                actionData["source"] = this.ActorUID;
                actionData["animation"] = aniAlias;
                actionData["speed"] = speed;
                // Every child gets a reference to the same targetUIDs list, not a copy.
                actionData["targetUIDs"] = targetUIDs;
                // auraType is passed on only when the combo data carries it.
                if(this.actionData.ContainsKey("auraType"))
                {
                    actionData["auraType"] = this.actionData["auraType"];
                }
                // Only the final cast step is marked as last in the combo.
                if(i == aniAliases.Count - 1) actionData["lastActionInCombo"] = true;
                var cast = new ActionCast(actionData, Player, this);
                this.childActions.Add(cast);
            }
        }

        protected override Dictionary<string, List<string>> GetAnimationsTobeLoaded()
        {
            // Duplicates are dropped and first-seen order is kept. Example: [A, B, A] gives [A,
            // B].
            var comboAnis = new List<string>();
            foreach (string i in this.comboAniAliases)
            {
                if (comboAnis.Contains(i))
                {
                    continue;
                }

                comboAnis.Add(i);
            }

            // Only the caster is looked up, since no target animations are requested for a cast.
            CombatActor actor = Player.GetCombatActorByActorUID(this.ActorUID);
            var aniTobeLoaded = new List<string>();
            foreach (string alias in comboAnis)
            {
                // Aliases the caster already has are skipped, and so are aliases with no animation
                // name.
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
            // The caster's key is added even when its list is empty.
            ret.Add(this.ActorUID, aniTobeLoaded);
            return ret;
        }

    }
} // end of namespace SolriVio.Client.Olympus
