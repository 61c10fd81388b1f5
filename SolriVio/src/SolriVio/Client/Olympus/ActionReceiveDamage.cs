/*
 * Takes "damage" off an actor's HP and plays the matching reaction. PreloadResource loads
 * whichever of the Damage and Die clips the actor can resolve but does not have yet, and counts
 * them in a ResourceLoadProcess. Startup applies the damage, deferred through Timer.SetTimer when
 * the previous action was "recieveCure". A dead actor plays Die, the player raises the death
 * event, and the model is hidden when the clip ends. A reason containing "Sacrifice" finishes
 * without animation. Any other hit plays Damage and finishes on its last frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
	public class ActionReceiveDamage : ActorAction
	{
		private const string damageAniAlias = "Damage";
		private const string dieAniAlias = "Die";
		private const string sacrificeReson = "Sacrifice";
		private int damage;
		private string damageReason;
		private ResourceLoadProcess animationsLoadProcess;
		private string lastAction;
		
		public ActionReceiveDamage(Dictionary<string, object> actionData, CombatScenarioPlayer player) : base(actionData, player)
		{	
			damage = (int)actionData["damage"];
			damageReason = (string)actionData["damageReason"];
			lastAction = (string)actionData["lastAction"];
			animationsLoadProcess = new ResourceLoadProcess();
		}

		public override void Startup ()
		{
			DidActionStartup();
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			// The actor must still be alive when this action starts.
			OlympusDebug.Assert(!actor.IsDead);
			
			if (lastAction == "recieveCure") {
				Timer.SetTimer(1000, (object s, System.Timers.ElapsedEventArgs e) =>	{
					doRecieveDamageAction(actor);
				}, false);
			} else {
				doRecieveDamageAction(actor);
			}
		}

		public override void Update ()
		{
		}

		public override void PreloadResource ()
		{
			DidPreloadResourceStart();
			
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			List<string> animationsNeedToLoaded = new List<string>()
			{
				damageAniAlias,
				dieAniAlias,
			};
			
			// Translate from animation alias to animation name.
			List<string> loadedAnimations = new List<string>();
			for (var i = 0; i < animationsNeedToLoaded.Count; i++) {
				var ani = animationsNeedToLoaded[i];
				var aniName = actor.GetAnimationNameByAlias(ani);
				if (aniName == null) {
					continue;
				}
				// Clips the actor already has are not loaded again, so NumTobeLoad counts only the
				// missing ones.
				if (actor.HasAnimation(ani)) {
					continue;
				}
				loadedAnimations.Add(aniName);
			}
			
			animationsLoadProcess.NumTobeLoad = loadedAnimations.Count;
			
			// If doesn't have any animation need to load, then skip.
			if (animationsLoadProcess.NumTobeLoad == 0) {
				// With nothing to load, preload completes here, since no load callback will ever
				// arrive.
				CheckResourceLoadProcess();
				return;
			}
			foreach (string loadedAnimation in loadedAnimations) {
				CombatResourceProvider.Instance.LoadAnimation(loadedAnimation, actor.Model, (AnimationClip clip) => {
					DidCharacterAnimationLoaded(ActorUID, clip);
				});
			}
		}

		public override void Dispose ()
		{	
		}
		
		private void DidCharacterAnimationLoaded(string actorUID, AnimationClip clip) 
		{
			OlympusDebug.Assert(clip != null);
			animationsLoadProcess.NumLoaded++;
			CheckResourceLoadProcess();
			CombatActor actor = Player.GetCombatActorByActorUID(actorUID);
			actor.DidAnimationClipLoaded(clip);
		}
		
		private void CheckResourceLoadProcess()
		{
			// Stops a repeated check from calling DidResourcePreloaded a second time, which its
			// state assert would reject.
			if (CurrentState == ActionState.ResourcePreloaded) {
				return;
			}	
			if (animationsLoadProcess.IsFinished) {
				DidResourcePreloaded();
			}
		}
		
		private void DamageAnimationTrigger(string actorUID, AnimationEventBase e)
		{
			if (!AnimationEventHelper.TriggerLastFrameEvent(e)) {
				return;
			}
			DidActionFinished();
		}
		
		private void DeathAnimationTrigger (string actorUID, AnimationEventBase e)
		{	
			if (!AnimationEventHelper.TriggerLastFrameEvent(e)) {
				return;
			}
			CombatActor actor = Player.GetCombatActorByActorUID(actorUID);
			actor.HideModel();
			DidActionFinished();
		}

		private void doRecieveDamageAction(CombatActor actor) {
			actor.SubHp(damage, null, damageReason);
			// Death is checked after SubHp, so this hit itself decides whether Die or Damage
			// plays.
			if (actor.IsDead) {
				actor.PlayAnimation (dieAniAlias, DeathAnimationTrigger, 1.0f);
				Player.FireActorDiedEvent(actor.UID);
			} else if (damageReason.Contains(sacrificeReson)) {
				DidActionFinished();
			} else {
				actor.PlayAnimation(damageAniAlias, DamageAnimationTrigger, 1.0f);
			}
		}
	}
}
