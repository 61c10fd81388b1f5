/*
 * Attaches a switch effect to the acting actor when the action starts, and destroys that effect
 * object once its animation reaches the last frame. PreloadResource loads the effect through the
 * combat resource provider and reports the preload done only from the load callback, which also
 * stores the object. Startup relies on that stored object, so the preload must have completed
 * first. The action reports itself finished right after attaching, without waiting for the effect
 * to play out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class ActionActorActionStart : ActorAction
    {
        private const string switchEffectName = "Effect_Other_005_01";

        private GameObject switchEffect;

        public ActionActorActionStart(Dictionary<string, object> actionData, CombatScenarioPlayer player) 
                                                            : base(actionData, player)
        {

        }

        public override void Startup()
        {
            DidActionStartup();

            CombatActor actor = Player.GetCombatActorByActorUID(ActorUID);
            actor.AttachEffect(switchEffect, 1.0f);

            // Reuses an existing listener so the effect does not get a second one.
            AnimationListener listener = switchEffect.GetComponent<AnimationListener>();
            if (listener == null)
                listener = switchEffect.AddComponent<AnimationListener>();
            listener.RegisterAnimationTriggerDelegate(AnimationTrigger, false);

            DidActionFinished();
        }

        public override void Update()
        {

        }

        public override void PreloadResource()
        {
            DidPreloadResourceStart();

            CombatResourceProvider.Instance.LoadEffect(switchEffectName, Player.Battlefield, delegate(GameObject effect) {

                DidSwitchEffectLoaded(effect);
            });
        }

        public override void Dispose()
        {
            
        }

        private void AnimationTrigger(AnimationEventBase e)
        {
            if (!AnimationEventHelper.TriggerLastFrameEvent(e))
                return;

            GameObject.Destroy(e.gameObject);
        }

        private void DidSwitchEffectLoaded(GameObject effect)
        {
            switchEffect = effect;
            DidResourcePreloaded();
        }
    }
}
