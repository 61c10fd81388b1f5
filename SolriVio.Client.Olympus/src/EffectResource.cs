/*
 * Loads an effect prefab from its own Effects/<Name> path, starting in the constructor, and
 * exposes the loaded GameObject through IEffectResource.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class EffectResource : GameObjectResource, IEffectResource
    {
        public EffectResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Effect", "Load Effect {0}", Name);

            loadResource();
        }

        protected override void doLoad(System.Action<Object> load)
        {
            ResourceLoader.Load("Effects/" + Name, Name + ".prefab", load);
        }

        GameObject IEffectResource.Resource { get { return Resource; } }
    }
}
