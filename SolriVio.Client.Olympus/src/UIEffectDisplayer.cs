/*
 * Loads an effect, named by the UIEffectInfo on the same object, when this object is enabled, then
 * attaches the loaded effect as its child. When loading completes, the effect's particle and mesh
 * materials get the configured render queue. Animation autoplay is turned on and the registered
 * trigger delegate is hooked up through an AnimationListener. The effect is then activated, given
 * this object's layer and parented here. init loads at most one EffectResource at a time; Dispose
 * releases it, and every completion handler checks for null so that a dispose before completion
 * skips the setup.
 */
using System;
using UnityEngine;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class UIEffectDisplayer : MonoBehaviour
    {
        private event Action doAfterInit;
        private AnimationTriggerDelegate triggerDelegate;
        private EffectResource effectResource;
        private bool effectLoaded;

        private void Awake()
        {

        }

        private void OnEnable()
        {
            init(doAfterInit);
        }

        /// <summary>
        /// Starts init on every displayer under go, inactive ones included, and calls
        /// doAfterAllInit once every displayer has reported completion. Example: with 3 displayers,
        /// the shared counter reaches 3 on the last completion. With none, it returns without
        /// calling the callback.
        /// </summary>
        public static void InitAllEffectDisplayer(GameObject go, Action doAfterAllInit)
        {
            UIEffectDisplayer[] effectDisplayers = go.GetComponentsInChildren<UIEffectDisplayer>(true);
            if(effectDisplayers.Length == 0) { return; }
            int count = 0;
            foreach(UIEffectDisplayer displayer in effectDisplayers)
            {
                displayer.init(() =>
                {
                    count++;
                    if(count == effectDisplayers.Length && doAfterAllInit != null)
                    {
                        doAfterAllInit();
                    }
                });
            }
        }

        /// <summary>
        /// Does nothing before loading has started or after Dispose.
        /// </summary>
        public void PlayAnimation(string animation)
        {
            if(effectResource == null) { return; }
            GameObject effect = effectResource.Resource;
            if(effect.animation == null) { return; }
            effect.animation.Play(animation);
        }

        /// <summary>
        /// After this, PlayAnimation does nothing and pending completion handlers skip their work;
        /// a later init starts a new load.
        /// </summary>
        public void Dispose()
        {
            if(effectResource == null) { return; }
            effectResource.Release();
            effectResource = null;
        }

        /// <summary>
        /// The delegate is only read when a load completes, so registering after the effect has
        /// loaded does not change the current effect.
        /// </summary>
        public void RegisterAnimationTriggerDelegate(AnimationTriggerDelegate triggerDelegate)
        {
            this.triggerDelegate = triggerDelegate;
        }

        /// <summary>
        /// Three cases: no resource means start a load; loading in progress means queue the
        /// callback; already loaded means run the callback immediately.
        /// </summary>
        private void init(Action doAfterInit)
        {
            // The resource is set as soon as loading starts, so a second call before completion
            // waits for the load to finish before running its callback.
            if(effectResource != null)
            {
                if(!effectLoaded)
                {
                    effectResource.OnComplete += () => { if(effectResource != null && doAfterInit != null) { doAfterInit(); } };
                    return;
                }
                if(doAfterInit != null) { doAfterInit(); }
                return;
            }
            loadEffectResource(doAfterInit);
        }

        private void loadEffectResource(Action doAfterLoad)
        {
            UIEffectInfo effectInfo = GetComponent<UIEffectInfo>();
            // A UIEffectInfo is required, because it supplies the effect name and the render
            // queue.
            OlympusDebug.Assert(effectInfo != null);
            effectLoaded = false;
            effectResource = new EffectResource(effectInfo.EffectName);
            effectResource.OnComplete += () =>
            {
                // A null resource means Dispose ran before loading finished, so the effect is not
                // set up.
                if (effectResource != null)
                {
                    effectLoaded = true;
                    GameObject effect = effectResource.Resource;
                    initRenderQueue(effect, effectInfo.RenderQueue);
                    initEffectAttribute(effect);
                    initAnimationTriggerDelegate(effect);
                    effect.SetActive(true);
                    // Takes the displayer's layer before it is parented under this transform.
                    effect.SetLayer(gameObject.layer);
                    effect.SetParent(transform);
                    if (doAfterLoad != null)
                    {
                        doAfterLoad();
                    }
                }
            };
        }

        private void initRenderQueue(GameObject goEffect, int renderQueue)
        {
            // The true argument includes inactive children, so disabled particle systems also get
            // the queue.
            ParticleSystem[] particles = goEffect.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem particle in particles)
            {
                if (particle.renderer == null) { continue;  }
                if (particle.renderer.material == null) { continue; }
                Material material = new Material(particle.renderer.material);
                material.renderQueue = renderQueue;
                particle.renderer.material.renderQueue = renderQueue;
            }
            // Searches the effect's children for its mesh renderers.
            MeshRenderer[] meshRenderers = goEffect.GetComponentsInChildren<MeshRenderer>(true);
            foreach(MeshRenderer mesh in meshRenderers)
            {
                if(mesh.material == null) { continue; }
                mesh.material.renderQueue = renderQueue;
            }
        }

        private void initEffectAttribute(GameObject goEffect)
        {
            if(goEffect.animation == null) { return; }
            // Makes the effect's animation start by itself when the object becomes active.
            goEffect.animation.playAutomatically = true;
        }

        private void initAnimationTriggerDelegate(GameObject goEffect)
        {
            if (triggerDelegate == null) { return; }
            AnimationListener listener = goEffect.GetComponent<AnimationListener>();
            // Reuses an existing listener rather than adding a second one.
            if(listener == null)
            {
                listener = goEffect.AddComponent<AnimationListener>();
            }
            listener.RegisterAnimationTriggerDelegate(triggerDelegate, false);
        }
    }
}
