/*
 * Loads a weapon prefab, "Name.prefab", from the "AllWeapons" bundle as soon as it is constructed.
 * Through IWeaponResource it exposes the loaded Resource.
 */
using System;

namespace SolriVio.Client.Olympus
{
    public class WeaponResource:GameObjectResource,IResourceObject,IWeaponResource
    {
        public WeaponResource(string name) :
            base(name)
        {
            OlympusDebug.Log("Weapon", "Load Weapon {0}", Name);
            loadResource();
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            ResourceLoader.Load("AllWeapons", Name+".prefab", load);
        }

        /// <summary>
        /// This explicit interface member returns the Resource field used by the rest of the class.
        /// </summary>
        UnityEngine.GameObject IWeaponResource.Resource
        {
            get { return Resource; }
        }
    }
}
