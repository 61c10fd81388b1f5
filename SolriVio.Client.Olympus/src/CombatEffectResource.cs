/*
 * Loads a combat effect prefab from the Effects/Combat path, starting the load in the constructor
 * and exposing the loaded GameObject through IEffectResource.
 */
using UnityEngine;
using SolriVio.Message;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class CombatEffectResource : GameObjectResource, IEffectResource
    {
        public CombatEffectResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Effect", "Load combat effect {0}", Name);

            loadResource();
        }

        protected override void doLoad(System.Action<Object> load)
        {
            ResourceLoader.Load("Effects/Combat", Name + ".prefab", load);
        }

        GameObject IEffectResource.Resource { get { return Resource; } }
    }
}
