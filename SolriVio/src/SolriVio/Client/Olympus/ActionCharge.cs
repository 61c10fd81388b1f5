/*
 * Plays one charge animation for an actor and reacts to that animation's events through the owning
 * ActionComboCharge. Attack effects are attached to the charging actor, camera clips are restarted
 * on their owner object, and sounds and scene effects are handed to the owner. Effect clones send
 * their events back into the same dispatcher. The last-frame event of the charge animation
 * finishes the action and makes the owner combo advance at once. Unlike a cast, this action has no
 * targets, aura or damage effects, and it never resets the actor's animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using StringDictionary = System.Collections.Generic.Dictionary<string, object>;

namespace SolriVio.Client.Olympus
{
	public class ActionCharge : ActorAction
	{
		/// <summary>
		/// Playback speed for the charge animation; 1 unless the data has a "speed" entry, which
		/// may be any boxed numeric type.
		/// </summary>
		float speed = 1;
		string chargeAniAlias;
		ActionComboCharge ownerComboAction;

		public ActionCharge(StringDictionary actionData, CombatScenarioPlayer player, ActionComboCharge ownerComboAction)
			: base(actionData, player)
		{
			this.ownerComboAction = ownerComboAction;
			// The "animation" key must exist, because the dictionary indexer throws on a missing
			// key.
			chargeAniAlias = (string)actionData["animation"];
			if (actionData.ContainsKey("speed"))
			{
				speed = Convert.ToSingle(actionData["speed"]);
			}
		}

		public override void Startup()
		{
			DidActionStartup();
			PlayChargeAni();
		}

		public override void Update()
		{
		}

		public override void PreloadResource()
		{
			DidPreloadResourceStart();
			// Loads nothing itself, so start and completion of preloading are reported together.
			DidResourcePreloaded();
		}

		public override void Dispose()
		{
		}

		void PlayChargeAni()
		{
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			actor.PlayAnimation(chargeAniAlias, chargeAnimationTrigger, speed);
		}

		/// <summary>
		/// The actorUID argument is unused. After DidActionFinished, the owner's immediate update
		/// sees this child as finished and can move on within this callback.
		/// </summary>
		void chargeAnimationTrigger(string actorUID, AnimationEventBase e)
		{
			if(!AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				ForwardPlayingByAnimationEvent(e);
			}
			else
			{
				DidActionFinished();
				ownerComboAction.UpdateImmediately();
			}
		}

		void ForwardPlayingByAnimationEvent(AnimationEventBase e)
		{
			if(AnimationEventHelper.TriggerAttackEffectEvent(e))
			{
				string effectName = (e as AnimationEventEffect).effect;
				PlayAttackEffect(effectName);
			}
			else if(AnimationEventHelper.TriggerCameraAnimationEvent(e))
			{
				string ani = (e as AnimationEventCamera).animation;
				GameObject owner = ownerComboAction.GetCameraAnimationOwner(ani);
				// Stop before Play so an already running camera clip restarts from its beginning.
				if(owner.animation.IsPlaying(ani))
				{
					owner.animation.Stop();
				}
				owner.animation.Play(ani);

				CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
				CombatCameraLookat lookat = Player.gameObject.GetComponentInChildren<CombatCameraLookat>();
				// Rotation clips always turn the camera toward the charging actor; there is no
				// target to look at here.
				if(CommonUtils.IsCameraRotateAnimation(ani))
				{
					lookat.target = actor.Model.transform;
				}
			}
			else if(AnimationEventHelper.TriggerSoundEvent(e))
			{
				string sound = (e as AnimationEventSound).sound;
				ownerComboAction.PlayAudioClip(sound);
			}
			else if(AnimationEventHelper.TriggerSceneEffectStartEvent(e))
			{
				string sceneEffect = (e as AnimationEventSceneEffect).sceneEffect;
				// The start callback ignores the last frame so the scene effect stays shown until
				// its end phase finishes.
				ownerComboAction.StartSceneEffect(sceneEffect, SceneEffectStartAnimationTrigger);
			}
			else if(AnimationEventHelper.TriggerSceneEffectEndEvent(e))
			{
				string sceneEffect = (e as AnimationEventSceneEffect).sceneEffect;
				ownerComboAction.EndSceneEffect(sceneEffect, EffectAnimationTrigger);
			}
		}

		void PlayAttackEffect(string effectName)
		{
			ownerComboAction.AttachEffectToActor(ActorUID, effectName, EffectAnimationTrigger);
		}

		/// <summary>
		/// On an effect's last frame its Animation is stopped and the object deactivated. Any other
		/// event is dispatched like the charge animation's own events.
		/// </summary>
		void EffectAnimationTrigger(AnimationEventBase e)
		{
			if(!AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				ForwardPlayingByAnimationEvent(e);
			}
			else
			{
				Animation effAni = e.gameObject.GetComponent<Animation>();
				effAni.Stop();
				e.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Skips the last-frame event so the scene effect is not hidden after its start clip.
		/// </summary>
		void SceneEffectStartAnimationTrigger(AnimationEventBase e)
		{
			if(AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				return;
			}
			EffectAnimationTrigger(e);
		}
	}
}
