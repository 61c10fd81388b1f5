/*
 * Battlefield scene resource: it loads Battlefield.prefab from the Scenes/<name> bundle and uses
 * lightmap BattlefieldFar-0 whatever scene is passed. After the base duplication it renames the
 * scene object, so name Desert gives Battlefield(Desert).
 */
using System;
using UnityEngine;
using SolriVio.Client;
using SolriVio.Base;

namespace SolriVio.Client.Olympus
{
    public class BattlefieldResource : SceneResource
    {
        public BattlefieldResource(string name, bool autoApplyLightmap = true)
            : base(name, autoApplyLightmap)
        {
        }

        protected override string getBundleName()
        {
            return "Scenes/" + Name;
        }

        protected override string getPrefabName()
        {
            return "Battlefield.prefab";
        }

        protected override string getLightmapName(GameObject scene)
        {
            return "BattlefieldFar-0";
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            base.duplicateResource(asset);
            scene.name = string.Format("Battlefield({0})", Name);
        }
    }
}
