/*
 * Records the ability named in "ability" on the acting actor and finishes within Startup.
 * "hitBack" raises an event through the player. "dodge" starts a dodge toward the world-space
 * "position" and sets DodgeFlag. Each other known name sets one flag. An unknown name changes
 * nothing, but the action still finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ActionTriggerAbility : ActorAction
	{
		private string abilityName;
		
		public ActionTriggerAbility(Dictionary<string, object> actionData, CombatScenarioPlayer player) : base(actionData, player)
		{	
			abilityName = (string)actionData["ability"];
		}
		
		public override void PreloadResource ()
		{
			DidPreloadResourceStart();
			DidResourcePreloaded();
		}

		public override void Startup ()
		{
			DidActionStartup();
			var actor = Player.GetCombatActorByActorUID(ActorUID);
			// Names are matched case-sensitively by string.Equals.
			if (abilityName.Equals("hitBack")) {
				Player.FireActorHitBackEvent(ActorUID);
			} else if (abilityName.Equals("dodge")) {
				float[] translatedDodgePos = (float[])actionData["position"];
				actor.StartDodge(Player.TranslateToWorldPosition(translatedDodgePos));
				actor.DodgeFlag = true;
			} else if (abilityName.Equals("block")) {
				actor.BlockFlag = true;
			} else if (abilityName.Equals("criticalHit")) {
				actor.CriticalHitFlag = true;
			} else if (abilityName.Equals("magicImmune")) {
				actor.MagicImmuneFlag = true;
			} else if (abilityName.Equals("physicalImmune")) {
				actor.PhysicalImmuneFlag = true;
			} else if (abilityName.Equals("absorbDamage")) {
				actor.AbsorbDamageFlag = true;
			}
			DidActionFinished();
		}

		public override void Update ()
		{
		}

		public override void Dispose ()
		{
		}
	}
}
