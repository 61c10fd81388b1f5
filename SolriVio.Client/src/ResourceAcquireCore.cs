/*
 * Indexes ResourceAcquireWay config rows by the Resource enum and, on request, converts a row's
 * acquire-way codes into SolriVio.Base.AcquireWay values. Init must be called once before lookups;
 * until then every resource is unknown and GetAcquireWays returns null.
 */
using System.Collections.Generic;
using SolriVio.Base;
using SolriVio.Client.Config;

namespace SolriVio.Client
{
    public class ResourceAcquireCore
    {
        private static readonly ResourceAcquireCore instance = new ResourceAcquireCore();
        public static ResourceAcquireCore Instance
        {
            get { return instance; }
        }

        Dictionary<Resource, ResourceAcquireWay> ResourceAcquireWayConfigs;

        private ResourceAcquireCore()
        {
            ResourceAcquireWayConfigs = new Dictionary<Resource, ResourceAcquireWay>();
        }

        public void Init()
        {
            ResourceAcquireWay[] configs = ConfigManager.Instance.GetConfig<ResourceAcquireWay[]>();
            foreach (ResourceAcquireWay config in configs)
            {
                // The integer code is cast straight to Resource. A repeated code makes Add throw,
                // so each resource may appear once in config.
                ResourceAcquireWayConfigs.Add((Resource)config.ResourceName, config);
            }
        }

        public List<SolriVio.Base.AcquireWay> GetAcquireWays(Resource resource)
        {
            if (!ResourceAcquireWayConfigs.ContainsKey(resource))
            {
                // Returns null rather than an empty list for an unconfigured resource, so callers
                // must check for null.
                return null;
            }
            SolriVio.Client.Config.AcquireWay[] ways = ResourceAcquireWayConfigs[resource].AcquireWays;
            List<SolriVio.Base.AcquireWay> list = new List<SolriVio.Base.AcquireWay>();
            foreach (SolriVio.Client.Config.AcquireWay way in ways)
            {
                // Each code is cast directly to the enum, keeping config order. A new list is
                // built on every call.
                list.Add((SolriVio.Base.AcquireWay)way.Name);
            }
            return list;
        }
    }
}
