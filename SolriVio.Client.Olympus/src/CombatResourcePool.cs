/*
 * Keeps one shared pool for combat objects, rooted under an inactive GameObject. Nothing is freed
 * until ReleasePool runs. ReleasePool releases every cached object of every type, empties the
 * cache and then asks Unity to unload assets that are no longer used.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 战斗层对象资源池，不会主动清理资源，需手动调用ReleasePool
    /// </summary>
    public class CombatResourcePool : ResourcePool
    {
        private static CombatResourcePool instance;
        public static CombatResourcePool Instance
        {
            get { return instance; }
        }

        static CombatResourcePool()
        {
            instance = new CombatResourcePool();
        }

        public CombatResourcePool()
        {
            resourcePoolRoot = new GameObject("_combatResourcePool");
            // The root is inactive, so anything parented under it stays hidden.
            resourcePoolRoot.SetActive(false);
        }

        public override void ReleasePool()
        {
            // release all cached objects
            foreach (var typePair in cachedResources)
            {
                var typeRes = typePair.Value;
                foreach (var obj in typeRes.Values)
                    obj.Release();
            }

            cachedResources.Clear();

            // unload unused assets
            Resources.UnloadUnusedAssets();
        }
    }
}
