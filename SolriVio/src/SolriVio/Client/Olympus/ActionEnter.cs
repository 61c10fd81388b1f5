/*
 * Brings an actor onto the battlefield. The constructor registers it with the player.
 * PreloadResource takes the model passed in, or loads one by its "surface" value, instantiates it
 * hidden, and loads the idle clips whose aliases the actor can resolve. Startup shows the model,
 * resets its animation, raises the enter event, logs its HP and finishes in the same call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	public class ActionEnter : ActorAction
	{	
		private const string idleAniAlias = "Combat_Idle";
		private const string uniqueIdleAniAlias = "Combat_Idle_1";
		private const string idleTransitionAniAlias = "Combat_Idle_Transition";
		private GameObject actorModel;
		private ResourceLoadProcess animationLoadProcess;
		
		public ActionEnter (Dictionary<string,object> actionData, GameObject actorModel, CombatScenarioPlayer player) : base (actionData, player)
		{
			this.actorModel = actorModel;
			// Done in the constructor, ahead of PreloadResource and Startup, which both look the
			// actor up by ActorUID.
			Player.ActorEnterBattlefield (ActorUID, actionData);
		}

		public override void Startup ()
		{	
			DidActionStartup();
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			actor.Model.SetActive (true);
			actor.ResetAnimation ();
			Player.FireActorEnterBattlefieldEvent (ActorUID);
			OlympusDebug.Log("Scenario", string.Format("{0}/{1}进入战场，血量：({2}/{3})", actor.Name, actor.UID, actor.Hp, actor.MaxHp));
			DidActionFinished ();
		}

		public override void Update ()
		{
		}

		public override void PreloadResource ()
		{
			DidPreloadResourceStart();
			uint surface = Convert.ToUInt32(actionData["surface"]);
			if (actorModel != null) {
				DidCharacterLoaded(actorModel);
			} else {
				CombatResourceProvider.Instance.LoadCharacterBySurface(surface, (GameObject model) => {
					DidCharacterLoaded (model);
				}, false);
			}
		}

		public override void Dispose ()
		{	
		}

		private void DidCharacterLoaded(GameObject actorModel)
		{
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			actor.InstantiateModel (actionData, actorModel);
			// Kept inactive until Startup activates it.
			actor.Model.SetActive (false);
			List<string> neededLoadAnimations = new List<string> () {
				idleAniAlias,
				uniqueIdleAniAlias,
				idleTransitionAniAlias
			};
			
			// Translate from animation alias to animation name.
			List<string> loadedAnimations = new List<string>();
			string aniName;
			foreach (var ani in neededLoadAnimations) {
				aniName = actor.GetAnimationNameByAlias(ani);
				// Aliases that the actor has no animation name for are skipped, not loaded.
				if (aniName == null) {
					continue;
				}
				loadedAnimations.Add(aniName);
			}
			
			animationLoadProcess = new ResourceLoadProcess();
			// If none of the aliases resolve, no load is started and DidResourcePreloaded is
			// called at once.
			animationLoadProcess.NumTobeLoad = loadedAnimations.Count;
			if (loadedAnimations.Count == 0) {
				DidResourcePreloaded();
			}
			foreach (string loadedAnimation in loadedAnimations) {
				CombatResourceProvider.Instance.LoadAnimation(loadedAnimation, actor.Model, (AnimationClip clip) => {
					didAnimationLoaded(clip);
				});
			}
		}
		
		/// <summary>
		/// On animations are loaded for the model specified by the actorUID.
		/// </summary>
		/// <param name="clip">Animations</param>
		private void didAnimationLoaded(AnimationClip clip) 
		{	
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			actor.DidAnimationClipLoaded(clip);
			animationLoadProcess.NumLoaded++;
			if (animationLoadProcess.IsFinished) {
				DidResourcePreloaded();
			}
		}
	}
}
