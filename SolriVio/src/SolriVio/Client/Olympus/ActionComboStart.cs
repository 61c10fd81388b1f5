/*
 * Opens a combo in one step. It hides the attacker's frantic effect when it is showing, fires the
 * combo-start event with the skill name and type, and finishes immediately, with nothing to
 * preload.
 */
using System.Collections.Generic;
using SolriVio.Base;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActionComboStart : ActorAction
    {
		private string skillName;
        private SkillType skillType;
        public ActionComboStart(Dictionary<string,object> actionData, CombatScenarioPlayer player):base(actionData,player)
        {
			this.skillName = (string)actionData["skillName"];
            // "skillType" must already hold a SkillType value.
            this.skillType = (SkillType)actionData["skillType"];
        }

        public override void Startup()
        {
            DidActionStartup();

            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
            // Both a missing and an inactive effect object are left alone.
            if (actor.franticEffect != null && actor.franticEffect.activeSelf)
            {
                actor.HideFranticEffect();
            }
            Player.FireComboStartEvent(ActorUID, this.skillName, this.skillType);
            DidActionFinished();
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
           
        }
		
    }
}
