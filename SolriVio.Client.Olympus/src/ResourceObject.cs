/*
 * Provides the shared base for loadable assets, with one cache entry per type-and-name key. The
 * first instance to load calls doLoad, runs the asset through initialResource into assetCaches,
 * and registers itself in referencings. Later instances reuse the cached asset and skip doLoad.
 * Every instance then makes its own copy through duplicateResource and fires OnComplete. When the
 * last instance registered under a key releases, the key is removed from both dictionaries.
 * Subclass constructors call loadResource after setting any fields their doLoad needs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SolriVio.Client.Olympus
{
    public abstract class ResourceObject : IResourceObject
    {
        protected abstract void doLoad(Action<UnityEngine.Object> todo);

        private static int tidCounter = 0;
        /// <summary>
        /// Holds every instance that has not been released, keyed by tid. The tid is assigned from
        /// a counter that moves past taken values and never resets.
        /// </summary>
        private static Dictionary<int, ResourceObject> allResourceObjects = new Dictionary<int, ResourceObject>(100);
        protected static Dictionary<string, List<ResourceObject>> referencings = new Dictionary<string, List<ResourceObject>>();
        protected static Dictionary<string, UnityEngine.Object> assetCaches = new Dictionary<string, UnityEngine.Object>();

        protected int tid;
        protected bool released = false;
        private bool loaded = false;
        public ResourceObject(string name)
        {
            this.Name = name;
            while (allResourceObjects.ContainsKey(tidCounter)) { tidCounter++; }
            this.tid = tidCounter;
            allResourceObjects.Add(tid, this);
        }
        
        private ResourceEvent _OnComplete;
        public event ResourceEvent OnComplete
        {
            // A handler added after Resource is set runs at once and is not stored. Otherwise it
            // waits for doOnComplete, which runs it once and then clears it.
            add
            {
                if (Resource != null) 
                {
                    value();
                }  
                else 
                {
                    _OnComplete += value;
                }
            }
            remove
            {
                _OnComplete -= value;
            }
        }
        public UnityEngine.Object Resource { get; protected set; }
        public string Name { get; protected set; }
        private string UniName
        {
            // The key is the runtime type name plus Name, for example "IconResource.sword", so
            // equal names under different subclasses are cached separately.
            get { return this.GetType().Name + "." + Name; }
        }

        protected int ReferenceCount
        {
            // The count includes this instance, and it is 0 before this instance has registered
            // itself.
            get { return loaded ? referencings[UniName].Count : 0; }
        }
        public virtual void Release()
        {
            allResourceObjects.Remove(tid);
            if (Resource != null) 
            { 
                destroyResource();
            }
            // onRelease runs only on the first Release and only after registration, so calling
            // Release twice never removes the entry twice. Setting released afterwards makes any
            // load still pending drop its result.
            if (released == false && loaded == true)
            {
                onRelease();
            }
            Resource = null;
            released = true;
        }

        protected virtual void destroyResource()
        {
            UnityEngine.Object.Destroy(Resource);

        }
        protected virtual void duplicateResource(UnityEngine.Object asset)
        {
            if (Resource == null)
            {
                Resource = UnityEngine.Object.Instantiate(asset);
                Resource.name = asset.name;
            }
        }

        protected virtual UnityEngine.Object initialResource(UnityEngine.Object asset)
        {
            return asset;
        }

        protected virtual void doOnComplete()
        {
            if (_OnComplete != null)
            {
                _OnComplete();
                _OnComplete = null;
            }
        }

        protected virtual void onRelease()
        {

            referencings[UniName].Remove(this);
            if (referencings[UniName].Count <= 0)
            {
                referencings.Remove(UniName);
                assetCaches.Remove(UniName);
            }
        }

        protected void loadResource()
        {
            // A Unity object that has been destroyed compares equal to null, so a stale entry is
            // loaded again. Instances created before the first load finishes each call doLoad. If
            // the loaded asset is null, OnComplete never fires.
            if (!assetCaches.ContainsKey(UniName) || assetCaches[UniName] == null)
            {
                doLoad((loadedAsset) => {
                    if (loadedAsset == null) { return; }
                    cacheAsset(loadedAsset);

                });
            }
            else
            {
                UnityEngine.Object loadedAsset = assetCaches[UniName];
                // Registration happens immediately, but copying waits for the next main update. A
                // Release before then still unregisters correctly, because loaded is already true.
                referencings[UniName].Add(this);
                loaded = true;
                Main.Instance.PerformOnMainUpdate(() => 
                {
                    if (released) { return; }
                    duplicateResource(loadedAsset);
                    doOnComplete();
                });
            }
        }

        private void cacheAsset(UnityEngine.Object asset)
        {
            if (released)
            {
                return;
            }

            if (asset == null) { return; }
            // The reference list is created together with the cache entry. A second concurrent
            // load finds the entry and reuses it.
            if (!assetCaches.ContainsKey(UniName))
            {
                assetCaches.Add(UniName, initialResource(asset));
                referencings.Add(UniName, new List<ResourceObject>());
            }
            UnityEngine.Object loadedAsset = assetCaches[UniName];
            if (loadedAsset == null)
            {
                loadedAsset = assetCaches[UniName] = initialResource(asset);
                if (!referencings.ContainsKey(UniName)) { referencings.Add(UniName, new List<ResourceObject>()); }
            }
            referencings[UniName].Add(this);
            loaded = true;
            duplicateResource(loadedAsset);
            doOnComplete();
        }
    }
}
