/*
 * Slides an actor from its current position to its DstDodgePos over the length of the Dodge clip,
 * then turns it to face the actor named in "from". Startup picks the target, works out a speed
 * that covers the distance in the clip's length, and plays the clip. Update moves the actor each
 * frame; once the elapsed time reaches the clip length, it snaps the actor to the target, resets
 * the animation and finishes. An actor that is not dodging has the same start and target, so it
 * stays in place.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
	public class ActionDodge : ActorAction
	{
		private const string dodgeAniAlias = "Dodge";
		
		private Vector3 dstWorldPos;
		private Vector3 originWorldPos;
		private float moveSpeed = 4.0f;
		private float estimateMoveTime;
		private float realMoveTime;
		private string attackerUID;
		
		public ActionDodge (Dictionary<string,object> actionData, CombatScenarioPlayer player) : base (actionData, player)
		{
			attackerUID = (string)actionData["from"];
		}
		
		public override void Startup ()
		{	
			PreloadResource ();
			DidActionStartup ();
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			originWorldPos = actor.Position;
			if (actor.IsDodging) {
				dstWorldPos = actor.DstDodgePos;
			} else {
				dstWorldPos = originWorldPos;
			}
			actor.BackTo (dstWorldPos);
			AnimationClip clip = actor.GetClip (dodgeAniAlias);
			// With no Dodge clip, estimateMoveTime stays 0, so the first Update snaps the actor
			// into place and finishes.
			if (clip == null) {
				return;
			}
			estimateMoveTime = clip.length;
			if (estimateMoveTime > 0) {
				moveSpeed = Vector3.Distance (originWorldPos, dstWorldPos) / estimateMoveTime;
			}
			actor.PlayAnimation (dodgeAniAlias, DodgeAnimationTrigger, 1.0f);
		}
		
		public override void Update ()
		{
			CombatActor actor = Player.GetCombatActorByActorUID (ActorUID);
			Vector3 position = actor.Position;
			float distance = moveSpeed * Time.deltaTime;
			position += ((dstWorldPos - originWorldPos).normalized * distance);
			actor.Position = position;
			if (realMoveTime >= estimateMoveTime) {
				actor.Position = dstWorldPos;
				actor.ResetAnimation ();
				CombatActor attacker = Player.GetCombatActorByActorUID (attackerUID);
				actor.LookAt (attacker.Position);
				DidActionFinished ();
			}
			realMoveTime += Time.deltaTime;
		}

		public override void PreloadResource ()
		{
			DidPreloadResourceStart ();
			DidResourcePreloaded ();
		}

		public override void Dispose ()
		{
		}
		
		private void DodgeAnimationTrigger (string actorUID, AnimationEventBase e)
		{
			CombatActor actor = Player.GetCombatActorByActorUID (actorUID);
			if (!AnimationEventHelper.TriggerLastFrameEvent(e)) {
				return;
			}
			actor.ResetAnimation();
		}
	}
}
