/*
 * Loads a hallow power effect prefab from the Effects/HallowPower path, starting in the
 * constructor, and exposes the loaded GameObject through IEffectResource.
 */
using UnityEngine;
using SolriVio.Message;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class HallowPowerEffectResource : GameObjectResource, IEffectResource
    {
        public HallowPowerEffectResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Effect", "Load hallow power effect {0}", Name);

            loadResource();
        }

        protected override void doLoad(System.Action<Object> load)
        {
            ResourceLoader.Load("Effects/HallowPower", Name + ".prefab", load);
        }

        GameObject IEffectResource.Resource { get { return Resource; } }
    }
}
