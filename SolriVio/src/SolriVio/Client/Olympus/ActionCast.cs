/*
 * Plays one cast animation for an actor and reacts to the events that animation sends. On those
 * events it attaches attack effects to the caster and damage effects to each target, and fires
 * aura events. It also drives camera clips and the camera look-at target, and plays sounds and
 * scene effects through the owning ActionComboCast. Effect clones send their own events into the
 * same dispatcher, so one effect can trigger further effects. At the cast animation's last frame
 * the action finishes, resets the actor's animation if it ends the combo, and asks the owner combo
 * to advance at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolriVio.Base;
using StringDictionary = System.Collections.Generic.Dictionary<string, object>;
namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// 与传统瞬发最大的区别就是要考虑伤害特效.
	/// 
	///	具体模型播放:[attack ani] * m + [damage ani]
	/// 
	/// </summary>
	public class ActionCast : ActorAction
	{
		/// <summary>
		/// Playback speed passed to PlayAnimation; stays 1 unless the action data has a "speed"
		/// entry.
		/// </summary>
		float speed = 1;
		string castAniAlias;
		bool lastActionInCombo = false;
		/// <summary>
		/// Aura type sent with each apply-aura event; defaults to 1 when the data has no
		/// "auraType".
		/// </summary>
		int auraType = 1;
		List<string> targetUIDs;

		ActionComboCast ownerComboAction;

		public ActionCast(StringDictionary actionData, CombatScenarioPlayer player, ActionComboCast ownerComboAction)
			: base(actionData, player)
		{
			this.ownerComboAction = ownerComboAction;
			// The "animation" and "targetUIDs" keys must exist, because the dictionary indexer
			// throws on a missing key. The `as` cast only yields null when the value is not a
			// List<string>.
			castAniAlias = (string)actionData["animation"];
			targetUIDs = actionData["targetUIDs"] as List<string>;
			if (actionData.ContainsKey("speed"))
			{
				// Convert.ToSingle accepts any boxed numeric type, so a double or long from parsed
				// data works here.
				speed = Convert.ToSingle(actionData["speed"]);
			}
			if(actionData.ContainsKey("lastActionInCombo"))
			{
				lastActionInCombo = (bool)actionData["lastActionInCombo"];
			}
			if(actionData.ContainsKey("auraType"))
			{
				// This unboxing cast needs a boxed int exactly; a boxed long or double throws
				// InvalidCastException.
				auraType = (int)actionData["auraType"];
			}
		}

		public override void Startup()
		{
			DidActionStartup();
			PlayCastAni();
		}

		public override void Update()
		{
		}

		public override void PreloadResource()
		{
			// Nothing is loaded here, so the action reports preload started and done in the same
			// call.
			DidPreloadResourceStart();
			DidResourcePreloaded();
		}

		public override void Dispose()
		{
		}

		/// <summary>
		/// The actorUID argument is not read; the actor is always looked up by this action's own
		/// ActorUID. Every event except the last frame goes to the shared dispatcher.
		/// </summary>
		void CastAnimationTrigger(string actorUID, AnimationEventBase e)
		{
			if(!AnimationEventHelper.TriggerLastFrameEvent(e))
			{
				ForwardPlayingByAnimationEvent(e);
			}
			else
			{
				DidActionFinished();

				if(lastActionInCombo)
				{
					CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
					// Only the combo's final cast returns the actor to its default animation, so
					// casts chained inside a combo do not snap back to idle between steps.
					actor.ResetAnimation();
				}

				// Runs after DidActionFinished, so the owner sees this child as finished and can
				// move to the next one inside this callback.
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
			else if(AnimationEventHelper.TriggerDamageEffectEvent(e))
			{
				string effectName = (e as AnimationEventEffect).effect;
				PlayDamageEffect(effectName);
			}
			else if(AnimationEventHelper.TriggerApplyAuraEvent(e))
			{
				// Sends one apply-aura event per target, each with the same auraType.
				foreach(string uid in targetUIDs)
				{
					Player.FireApplyAuraEvent(uid, auraType);
				}
			}
			else if(AnimationEventHelper.TriggerCameraAnimationEvent(e))
			{
				string ani = (e as AnimationEventCamera).animation;
				GameObject owner = ownerComboAction.GetCameraAnimationOwner(ani);
				// Stopping first makes Play restart the clip from its beginning when it is already
				// running; Play alone would not rewind it.
				if(owner.animation.IsPlaying(ani))
				{
					owner.animation.Stop();
				}
				owner.animation.Play(ani);

				CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
				CombatCameraLookat lookat = Player.gameObject.GetComponentInChildren< CombatCameraLookat >();
				// Only rotation clips retarget the look-at. Target-rotation clips face the first
				// target, which needs at least one target UID. Other rotation clips face the
				// caster.
				if(CommonUtils.IsCameraRotateAnimation(ani))
				{
					if(CommonUtils.IsCameraTargetRotateAnimation(ani))
					{
						string targetUID = targetUIDs[0];
						CombatActor target = Player.GetCombatActorByActorUID(targetUID);
						lookat.target = target.Model.transform;
					}
					else
					{
						lookat.target = actor.Model.transform;
					}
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
				// The start callback ignores the last frame, so the scene effect stays visible
				// after its _Start clip. The end callback hides it when the _End clip finishes.
				ownerComboAction.StartSceneEffect(sceneEffect, SceneEffectStartAnimationTrigger);
			}
			else if(AnimationEventHelper.TriggerSceneEffectEndEvent(e))
			{
				string sceneEffect = (e as AnimationEventSceneEffect).sceneEffect;
				ownerComboAction.EndSceneEffect(sceneEffect, EffectAnimationTrigger);
			}
		}

		void PlayCastAni()
		{
			CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
			actor.PlayAnimation(castAniAlias, CastAnimationTrigger, speed);
		}

		void PlayAttackEffect(string effectName)
		{
			ownerComboAction.AttachEffectToActor(ActorUID, effectName, EffectAnimationTrigger);
		}

		void PlayDamageEffect(string effectName)
		{
			// Each target gets its own clone of the damage effect.
			foreach(string uid in targetUIDs)
			{
				ownerComboAction.AttachEffectToActor(uid, effectName, EffectAnimationTrigger);
			}
		}

		/// <summary>
		/// Events from effect clones are dispatched like cast events, so an effect can itself start
		/// sounds, effects or camera clips. On its last frame the effect's Animation is stopped and
		/// its object deactivated.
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
		/// Dropping the last-frame event keeps EffectAnimationTrigger from stopping and hiding the
		/// scene effect between its start and end phases.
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
