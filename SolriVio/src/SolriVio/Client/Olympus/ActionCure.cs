/*
 * Plays one actor's healing animation as a step of an ActionComboCure and spreads each receiver's
 * heal over that animation's HP events. The constructor reads the heal per receiver from "cure"
 * and splits it into per-event slices with the percentages that the attacker's AttackPointsConfig
 * gives for the resolved animation. Startup plays the animation. Non-final events go to
 * ForwardPlayingByAnimationEvent, which attaches effects, applies the next slice and drives
 * camera, sound and scene effects through the owning combo. The last frame finishes the action and
 * hands control back to the combo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace SolriVio.Client.Olympus
{
	public class ActionCure : ActorAction
	{
		/// <summary>
		/// Playback speed given to PlayAnimation; it stays 1 unless actionData has "speed".
		/// </summary>
		private float speed = 1.0f;
		private string cureAniAlias;
		private bool lastActionInCombo;
		private int cureIndex;
		/// <summary>
		/// Number of configured attack points. It is 0 when none were found, which makes
		/// IsLastCureEvent true from the start.
		/// </summary>
		private int curePointCount;
		private ActionComboCure ownerComboAction;
		private Dictionary<string, int> originCureInfo;
		/// <summary>
		/// Receiver UID to the heal for each HP event. Every array has the same length and sums to
		/// that receiver's total.
		/// </summary>
		private Dictionary<string, int[]> cureInfo;
		/// <summary>
		/// Damage effects on every receiver after the first. Their non-final events are dropped, so
		/// the events in the shared effect clip are handled once and not once per receiver.
		/// </summary>
		private List<GameObject> ignoredEffects;
		
		public ActionCure (Dictionary<string,object> actionData, CombatScenarioPlayer player, ActionComboCure ownerComboAction) : base (actionData, player)
		{
			this.ownerComboAction = ownerComboAction;
			ignoredEffects = new List<GameObject>();
			originCureInfo = (Dictionary<string, int>)actionData["cure"];
			cureAniAlias = (string)actionData["animation"];
			if (actionData.ContainsKey("speed")) {
				speed = System.Convert.ToSingle(actionData["speed"]);	
			}
			if (actionData.ContainsKey("lastActionInCombo")) {
				lastActionInCombo = (bool)actionData["lastActionInCombo"];
			}
			RedistributeDamageValue ();
		}

		public override void Startup ()
		{
			DidActionStartup();
			PlayCureAni ();
		}
		
		public override void Update ()
		{
		}

		public override void PreloadResource ()
		{
			DidPreloadResourceStart ();
			DidResourcePreloaded ();
		}

		public override void Dispose ()
		{
			ignoredEffects.Clear();
		}
		
		public bool IsLastCureEvent()
		{
			// True once cureIndex has passed every configured point. With no attack points
			// curePointCount is 0, so this is true even before any HP event.
			return cureIndex >= curePointCount;
		}

		private void RedistributeDamageValue()
		{
			cureInfo = new Dictionary<string, int[]>();
			CombatActor attacker = Player.GetCombatActorByActorUID(ActorUID);
			List<int> attackPoints = null;
			List<int> usedAttackPoints = null;
			CharacterAnimations attackerAnimations = attacker.Model.GetComponent<CharacterAnimations>();
			var attackAniName = attackerAnimations[cureAniAlias];
			var attackPointsConfig = attacker.Model.GetComponent<AttackPointsConfig>();
			if (attackPointsConfig != null) {
				attackPoints = attackPointsConfig[attackAniName];
			}
			// With no attack points a single slice is used, so the whole heal lands on the first
			// HP event.
			if (attackPoints == null || attackPoints.Count == 0) {
				usedAttackPoints = new List<int>();
				usedAttackPoints.Add(100);
				curePointCount = 0;
			} else {
				usedAttackPoints = new List<int>(attackPoints);
				curePointCount = usedAttackPoints.Count;
			}
			
			foreach (var pair in originCureInfo) {
				int damageVal = pair.Value;
				int[] dstDamageVals = new int[usedAttackPoints.Count];
				// Every slice but the last is rounded from its percentage. For example, points 20,
				// 30, 50 and a heal of 27 give 5.4 → 5 and 8.1 → 8.
				for (var i = 0; i < usedAttackPoints.Count - 1; i++) {
					dstDamageVals[i] = (int)System.Math.Round(usedAttackPoints[i] * 0.01f * damageVal);
				}
				// The last slice takes the remainder (27 - 13 = 14 in that example) and ignores
				// its own percentage, so the slices always add up to the original heal.
				dstDamageVals[dstDamageVals.Length - 1] = damageVal - dstDamageVals.Sum();
				cureInfo.Add(pair.Key, dstDamageVals);
			}
		}
		
		private void CureAnimationTrigger (string actorUID, AnimationEventBase e)
		{	
			if (!AnimationEventHelper.TriggerLastFrameEvent(e)) {
				ForwardPlayingByAnimationEvent(e);
				return;
			}
			DidActionFinished();
			// Only the combo's final cure resets the attacker's animation; earlier steps hand over
			// without a reset.
			if (lastActionInCombo) {
				CombatActor attacker = Player.GetCombatActorByActorUID(ActorUID);
				attacker.ResetAnimation();
			}
			ownerComboAction.UpdateImmediately();
		}
			
		private void ForwardPlayingByAnimationEvent(AnimationEventBase e)
		{
			if (AnimationEventHelper.TriggerAttackEffectEvent(e)) {
				string effectName = (e as AnimationEventEffect).effect;
				PlayAttackEffect (effectName);
			}
			else if (AnimationEventHelper.TriggerDamageEffectEvent(e)) {
				string effectName = (e as AnimationEventEffect).effect;
				PlayDamageEffect(effectName);
			}
			else if (AnimationEventHelper.TriggerHpEvent(e) && cureInfo != null) {
				CombatActor attacker = Player.GetCombatActorByActorUID(ActorUID);
				foreach (var pair in cureInfo) {
					var receiverUID = pair.Key;
					var receiverInfo = pair.Value;
					var receiver = Player.GetCombatActorByActorUID(receiverUID);
					int attackPoint = 0;
					// If there are more HP events than points, the extra events heal by 0 and log
					// a warning.
					if (cureIndex < receiverInfo.Length) {
						attackPoint = receiverInfo[cureIndex];
					} else {
						OlympusDebug.LogWarning("Scenario", string.Format("Animation {0}'s attack points config error! Please check AttackPoints config!",
							attacker.GetAnimationNameByAlias(cureAniAlias)));
						attackPoint = 0;
					}
					receiver.AddHp(attackPoint, ActorUID);
				}
				// Advanced once per HP event for all receivers together, since their arrays are
				// equally long.
				cureIndex++;
			}
			else if (AnimationEventHelper.TriggerCameraAnimationEvent(e)) {
				string animationName = (e as AnimationEventCamera).animation;
				
				// Play animation.
				var cameraAniOwner = ownerComboAction.GetCameraAnimationOwner(animationName);
				if (cameraAniOwner.animation.IsPlaying(animationName)) {
					cameraAniOwner.animation.Stop();
				}
				cameraAniOwner.animation.Play(animationName);
				
				// Change look at target.
				CombatActor attacker = Player.GetCombatActorByActorUID(ActorUID);
				CombatCameraLookat lookat = Player.gameObject.GetComponentInChildren<CombatCameraLookat>();
				// For rotating camera animations the look-at is retargeted. The target-rotate kind
				// looks at the first receiver in cureInfo; the others look at the attacker.
				if (CommonUtils.IsCameraRotateAnimation(animationName)) {
					if (CommonUtils.IsCameraTargetRotateAnimation(animationName)) {
						var receiverUID = cureInfo.Keys.FirstOrDefault();
						var receiver = Player.GetCombatActorByActorUID(receiverUID);
						lookat.target = receiver.Model.transform;
					} else {
						lookat.target = attacker.Model.transform;
					}
				}
			}
			else if (AnimationEventHelper.TriggerSoundEvent(e)) {
				string soundName = (e as AnimationEventSound).sound;
				ownerComboAction.PlayAudioClip(soundName);
			}
			else if (AnimationEventHelper.TriggerSceneEffectStartEvent(e)) {
				string sceneEffect = (e as AnimationEventSceneEffect).sceneEffect;
				// Start events use SceneEffectStartAnimationTrigger, which drops the last frame,
				// so the scene effect is not stopped and hidden when its clip ends.
				ownerComboAction.StartSceneEffect(sceneEffect, SceneEffectStartAnimationTrigger);
			}
			else if (AnimationEventHelper.TriggerSceneEffectEndEvent(e)) {
				string sceneEffect = (e as AnimationEventSceneEffect).sceneEffect;
				ownerComboAction.EndSceneEffect(sceneEffect, EffectAnimationTrigger);
			}
		}
		
		private void PlayCureAni()
		{
			CombatActor attacker = Player.GetCombatActorByActorUID(ActorUID);
			attacker.PlayAnimation(cureAniAlias, CureAnimationTrigger, speed);
		}

		private void PlayAttackEffect(string effectName)
		{
			ownerComboAction.AttachEffectToActor(ActorUID, effectName, EffectAnimationTrigger);
		}
		
		private void PlayDamageEffect(string effectName)
		{
			var k = 0;
			GameObject effect;
			foreach (var receiverUID in cureInfo.Keys) {
				effect = ownerComboAction.AttachEffectToActor(receiverUID, effectName, DamageEffectAnimationTrigger);
				if (k != 0) {
					ignoredEffects.Add(effect);	
				}
				k++;
			}
		}
		
		private void DamageEffectAnimationTrigger(AnimationEventBase e)
		{
			if (!AnimationEventHelper.TriggerLastFrameEvent(e)) {
				// Last-frame events still pass for ignored effects, so each copy is stopped and
				// deactivated in EffectAnimationTrigger.
				if (ignoredEffects.Contains(e.gameObject)) {
					return;
				}
			}
			EffectAnimationTrigger(e);
		}
		
		private void EffectAnimationTrigger (AnimationEventBase e)
		{	
			if (!AnimationEventHelper.TriggerLastFrameEvent(e)) {
				ForwardPlayingByAnimationEvent(e);
			} else {
				var animation = e.gameObject.GetComponent<Animation>();
				animation.Stop();
				e.gameObject.SetActive(false);
			}
		}

		private void SceneEffectStartAnimationTrigger(AnimationEventBase e)
		{
			if (AnimationEventHelper.TriggerLastFrameEvent(e)) {
				return;	
			}
			EffectAnimationTrigger(e);
		}
	}
}
