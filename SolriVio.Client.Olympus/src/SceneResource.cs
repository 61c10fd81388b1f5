/*
 * Loads a scene prefab and its optional lightmap texture from a bundle chosen by map type, then
 * keeps an inactive instantiated copy of the scene. The copy is held in scene and moved into
 * Resource only in checkForComplete, which runs in place of the base completion. OnComplete
 * handlers therefore see a ready, inactive scene.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class SceneResource : GameObjectResource
    {
        private bool autoApplyLightmap;

        protected string bundleName;
        protected string prefabName;
        protected string lightmapName;


        protected GameObject scene;

        private LightmapData lightmapData;

        public SceneResource(string name, bool autoApplyLightmap = true)
            : base(name)
        {
            this.autoApplyLightmap = autoApplyLightmap;

            // doLoad reads both names, so they must be set before loadResource.
            bundleName = getBundleName();
            prefabName = getPrefabName();

            loadResource();
        }

        public override void Release()
        {
            // base.Release destroys only Resource, so a scene that was copied but never moved into
            // Resource is destroyed here.
            if (Resource == null && scene != null) { UnityEngine.Object.Destroy(scene); }
            base.Release();
        }


        protected virtual string getBundleName()
        {
            return "Scenes/" + Utils.GetMapType(this.Name);
        }


        protected virtual string getPrefabName()
        {
            return this.Name + ".prefab";
        }

        protected virtual string getLightmapName(GameObject scene)
        {
            return Utils.GetLightmapName(scene, this.Name);
        }

        protected override void doLoad(Action<UnityEngine.Object> loaded)
        {
            GameObject scene = null;
            // The lightmap name comes from the loaded prefab, so the lightmap step can only begin
            // inside this callback.
            ResourceLoader.Load(bundleName, prefabName, (asset) =>
            {
                scene = asset as GameObject;
                loadLightmap(scene, loaded);
                
            });
        }

        public void ApplyLightmapData()
        {
            // lightmapData is set only by loadLightmap, which runs from doLoad.
            if(lightmapData == null) { return; }
            LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
            // This replaces the whole global lightmap list with this single entry.
            LightmapSettings.lightmaps = new LightmapData[] { lightmapData };
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            GameObject go = asset as GameObject;            
            scene = UnityEngine.Object.Instantiate(go) as GameObject;
            scene.name = asset.name;
            scene.SetActive(false);
        }

        protected override void doOnComplete()
        {
            checkForComplete();
        }

        private void loadLightmap(GameObject scene, Action<UnityEngine.Object> loaded)
        {
            lightmapName = getLightmapName(scene);
            // A null or empty name means the scene has no lightmap, so loading finishes with just
            // the prefab.
            if (string.IsNullOrEmpty(lightmapName))
            {
                loaded(scene);
                return;
            }
            ResourceLoader.Load(bundleName, lightmapName, (texture) =>
            {
                lightmapData = new LightmapData();
                lightmapData.lightmapFar = texture as Texture2D;
                if (autoApplyLightmap) { ApplyLightmapData(); }
                loaded(scene);
            });
        }



        private void checkForComplete()
        {
            // A scene copied after Release is destroyed instead of being published.
            if (released)
            {
                if (scene != null) { UnityEngine.Object.Destroy(scene); scene = null; }
                return;
            }

            if (scene == null) { return; }
            this.Resource = scene;
            base.doOnComplete();
        }
    }
}
