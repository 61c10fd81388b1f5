/*
 * Runs an actor in a straight line to "position", converted to world space by the player.
 * PreloadResource makes sure the Combat_Run clip is present and loads it if the actor lacks it.
 * Startup finishes at once when the actor is already within the threshold; otherwise it faces the
 * target, and StartRun takes the speed from RunSpeedsConfig, derives the expected travel time and
 * plays the run clip. Update steps the model root by speed times frame time until it is close
 * enough or the expected time has passed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
	public class ActionMove : ActorAction
	{
		private const string runAniAlias = "Combat_Run";
		/// <summary>
		/// Compared against squared distances, so it stands for a distance of 0.1 units.
		/// </summary>
		private const float moveThreshold = 0.01f;
		private Vector3 dstWorldPos;
		private Vector3 originWorldPos;
		private float moveSpeed = 4.0f;
		private float estimateMoveTime;
		private float realMoveTime;
		private bool runStarted;
		// Animation load flag.
		private bool runAniLoaded;
		
		public ActionMove (Dictionary<string,object> actionData, CombatScenarioPlayer player) : base (actionData, player)
		{	
		}

		public override void Startup ()
		{
			DidActionStartup();
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			Vector3 curPos = actor.Model.transform.position;
			float[] position = (float[])actionData ["position"];
			dstWorldPos = Player.TranslateToWorldPosition (position);
			bool needToRun = (curPos - dstWorldPos).sqrMagnitude > moveThreshold;
			if (!needToRun) 
			{
				DidActionFinished ();	
				return;
			}
			actor.LookAt (dstWorldPos);
			StartRun ();
		}

		public override void Update ()
		{	
			if (!runStarted) 
			{
				return;
			}
			realMoveTime += Time.deltaTime;
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			Vector3 position = actor.ModelRoot.transform.position;
			float distance = moveSpeed * Time.deltaTime;
			position += ((dstWorldPos - originWorldPos).normalized * distance);
			actor.Position = position;
			// The time limit also ends the run when a frame's step carries the actor past the
			// target. For example, a speed of 4 over a distance of 2 gives 0.5 s; whichever check
			// passes first snaps the actor onto the target.
			if ((position - dstWorldPos).sqrMagnitude <= moveThreshold || realMoveTime >= estimateMoveTime)
			{
				actor.Position = dstWorldPos;
				var nextAction = Player.GetNextAction();
				// The run animation is reset only when the next action belongs to another actor or
				// is not an ActorAction, so back-to-back moves by the same actor keep running.
				if (nextAction == null || !(nextAction is ActorAction) || (nextAction as ActorAction).ActorUID != this.ActorUID) {
					actor.ResetAnimation();
				}
				DidActionFinished ();
			}
		}

		public override void PreloadResource ()
		{
			DidPreloadResourceStart ();
			PreloadAnimations ();
		}

		private void PreloadAnimations ()
		{
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			if (actor.HasAnimation(runAniAlias)) {
				runAniLoaded = true;
				CheckLoadProcess ();
			} else {
				string runAniName = actor.GetAnimationNameByAlias (runAniAlias);
				CombatResourceProvider.Instance.LoadAnimation (runAniName, actor.Model, (AnimationClip clip) => {
					DidRunAnimationLoaded (clip);
				});
			}
		}

		public override void Dispose ()
		{	
		}

		private void StartRun ()
		{
			runStarted = true;
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			RunSpeedsConfig runSpeedsConfig = actor.Model.GetComponent<RunSpeedsConfig> ();
			moveSpeed = runSpeedsConfig [runAniAlias];
			originWorldPos = actor.ModelRoot.transform.position;
			estimateMoveTime = Vector3.Distance (originWorldPos, dstWorldPos) / moveSpeed;
			actor.PlayAnimation (runAniAlias);
		}

		private void DidRunAnimationLoaded (AnimationClip clip)
		{
			runAniLoaded = true;
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			if (actor == null) {
				return;
			}
			actor.DidAnimationClipLoaded(clip);
			CheckLoadProcess ();
		}

		private void CheckLoadProcess ()
		{
			// Keeps the preload from being reported twice, which the state assert in
			// DidResourcePreloaded would reject.
			if (CurrentState == ActionState.ResourcePreloaded) {
				return;
			}
			if (!runAniLoaded) {
				return;
			}
			DidResourcePreloaded ();
		}
	}
}
