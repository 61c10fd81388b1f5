/*
 * An abstract cache of resource objects, indexed by resource type and then by name; subclasses
 * decide how the pool is released. A resource offered under a type and name that are already
 * present is released, and the existing one is kept. Once a cached resource of a scene-object type
 * completes, its GameObject is deactivated and moved under resourcePoolRoot, so the pool holds it
 * out of view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 资源池.
    /// </summary>
    public abstract class ResourcePool
    {
        /// <summary>
        /// 资源池的根.
        /// </summary>
        protected GameObject resourcePoolRoot;
        /// <summary>
        /// 已缓存的资源队列.
        /// </summary>
        protected Dictionary<Type, Dictionary<string, IResourceObject>> cachedResources;

        /// <summary>
        /// 构造方法.
        /// </summary>
        public ResourcePool()
        {
            this.cachedResources = new Dictionary<Type, Dictionary<string, IResourceObject>>();
        }

        /// <summary>
        /// 释放资源池.
        /// </summary>
        public abstract void ReleasePool();

        /// <summary>
        /// 判断某个资源是否已缓存.
        /// </summary>
        /// <param name="resType">资源类型.</param>
        /// <param name="resName">资源名称.</param>
        /// <returns>布尔值. true 成功; false 失败.</returns>
        public bool IsResourceCached(Type resType, string resName)
        {
            if (!this.cachedResources.ContainsKey(resType))
            {
                return false;
            }
            // Both levels are checked so a missing type or a missing name yields false instead of
            // a lookup exception.
            if (!this.cachedResources[resType].ContainsKey(resName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取缓存的资源.
        /// </summary>
        /// <param name="resType">资源类型.</param>
        /// <param name="resName">资源名称.</param>
        /// <returns>资源对象.</returns>
        public IResourceObject GetCachedResource(Type resType, string resName)
        {
            if (!IsResourceCached(resType, resName))
            {
                // An uncached resource gives null rather than throwing.
                return null;
            }
            return cachedResources[resType][resName];
        }

        /// <summary>
        /// 缓存资源.
        /// </summary>
        /// <param name="resType">资源类型.</param>
        /// <param name="resName">资源名称.</param>
        /// <param name="res">资源对象.</param>
        public void CacheResource(Type resType, string resName, IResourceObject res)
        {
            if (IsResourceCached(resType, resName))
            {
                OlympusDebug.LogWarning("Resource", string.Format("Resource {0}.{1} already in resource pool!", resType.Name, resName));
                // The newcomer is released, so the caller must not keep using res after this.
                res.Release();
                return;
            }

            if (!cachedResources.ContainsKey(resType))
            {
                cachedResources.Add(resType, new Dictionary<string, IResourceObject>());
            }

            cachedResources[resType].Add(resName, res);

            // The handler takes effect when the resource completes, not now; resourcePoolRoot is
            // not set in this class, so a subclass must assign it before such a resource
            // completes.
            res.OnComplete += () =>
            {
                if (resType == typeof(BattlefieldResource) ||
                    resType == typeof(CharacterResource) ||
                    resType == typeof(EffectResource) ||
                    resType == typeof(CombatEffectResource))
                {
                    // For these four types the completed resource is treated as a GameObject and
                    // parked, hidden, under the pool root.
                    GameObject go = res.Resource as GameObject;
                    go.SetActive( false );
                    go.transform.parent = resourcePoolRoot.transform;
                }
            };
        }
    }
}
