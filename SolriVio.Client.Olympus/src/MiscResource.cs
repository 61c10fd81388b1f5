/*
 * Loads a prefab from the "Misc/" bundle path plus Name, using asset "Name.prefab", and starts
 * loading from the constructor.
 */
using System;

namespace SolriVio.Client.Olympus
{
    public class MiscResource : GameObjectResource
    {
        public MiscResource(string name)
            : base(name)
        {
            OlympusDebug.Log("Misc", "Load misc {0}", Name);
            loadResource();
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            ResourceLoader.Load("Misc/" + Name, Name + ".prefab", load);
        }
    }
}
