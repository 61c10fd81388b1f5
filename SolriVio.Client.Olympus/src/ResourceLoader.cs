/*
 * Loads asset bundles from local files and hands their assets to callbacks, one bundle at a time.
 * Load records a callback per bundle and asset, and starts one WWW download per bundle, queued in
 * request order. Process must be called repeatedly. It takes the queue head once its download is
 * done, makes it current, starts its asset loads, and runs each callback as its load finishes.
 * When no loads are pending, the bundle is unloaded unless LoadAssetBundle reserved it, and all
 * tracking for it is dropped. The asset name "*" requests every asset at once, followed by a null
 * end marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SolriVio.Client;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 资源加载.
    /// </summary>
    public static class ResourceLoader
    {
        /// <summary>
        /// Name of the bundle whose assets are being extracted; at most one at a time, null when
        /// idle.
        /// </summary>
        private static string currentBundle = null;
        /// <summary>
        /// One download per bundle name; an entry stays until that bundle's extraction ends or
        /// fails.
        /// </summary>
        private static Dictionary<string, WWW> loadingWWWs = new Dictionary<string, WWW>(10);
        /// <summary>
        /// Request order of bundles; only the first entry is ever checked for completion.
        /// </summary>
        private static List<string> loadingBundleNames = new List<string>(10);
        /// <summary>
        /// Pending async asset loads of the current bundle, keyed by asset name alone.
        /// </summary>
        private static Dictionary<string, AssetBundleRequest> loadingAssets = new Dictionary<string, AssetBundleRequest>(10);
        /// <summary>
        /// Callbacks by bundle, then by asset name; read again when a load completes, so callbacks
        /// chained in later are also called.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Action<UnityEngine.Object>>> loadList = new Dictionary<string, Dictionary<string, Action<UnityEngine.Object>>>(10);
        /// <summary>
        /// Bundles handed out whole by LoadAssetBundle, which checkAssetIsDone must not unload.
        /// </summary>
        private static List<AssetBundle> reserveBundles = new List<AssetBundle>(10);

        /// <summary>
        /// 处理.
        /// </summary>
        public static void Process()
        {
            // Loops so that a bundle finishing this frame lets the next downloaded bundle start in
            // the same call; it stops when nothing is ready or assets are still pending. It takes turns
            // with LoadAll, which the config thread calls.
            lock (loadList)
            while (true)
            {
                if (currentBundle == null)
                {
                    checkWWWIsDone();
                }

                if (currentBundle == null)
                {
                    break;
                }

                // Delivers any finished asset loads and, when none remain, releases the bundle and
                // clears currentBundle.
                checkAssetIsDone();

                // Still set means loads are pending, so the next Process call resumes with this
                // bundle.
                if (currentBundle != null)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// <para>通过Bundle名称加载AssetBundle.</para>
        /// <para>
        ///     <code>
        ///         Assets/Prefabs/Part1/enemy.prefab 
        ///         ------------------------------------
        ///             asset bundle    |    assetName
        ///         ------------------------------------
        ///     </code>
        /// </para>
        /// </summary>
        /// <param name="bundle">资源AssetBundle名称.</param>
        /// <param name="todo">加载完成后的行为.</param>
        public static void LoadAssetBundle(string bundle, Action<AssetBundle> todo)
        {
            OlympusDebug.Log("Resource", string.Format("LoadAssetBundle {0}", bundle));
            ResourceLoader.LoadAll(bundle, (UnityEngine.Object ob) =>
            {
                // Each asset arrives first and then a null end marker; only the marker is acted
                // on.
                if (ob != null)
                {
                    return;
                }

                // The download entry still exists here, because "*" callbacks run before
                // checkAssetIsDone removes the bundle's tracking.
                AssetBundle assetBundle = loadingWWWs[bundle].assetBundle;
                reserveBundles.Add(assetBundle);
                todo(assetBundle);
            });
        }

        /// <summary>
        /// 加载一个AssetBundle下的所有资源.
        /// <para>
        /// bundle——资源AssetBundle名称.
        /// todo——每条资源加载之后的处理方式.
        /// </para>
        /// </summary>
        public static void LoadAll(string bundle, Action<UnityEngine.Object> todo)
        {
            OlympusDebug.Log("Resource", string.Format("Load All {0}", bundle));
            lock (loadList)
            ResourceLoader.Load(bundle, "*", todo);
        }

        /// <summary>
        /// An object of the scene (the splash root) is loaded once it is set, so it is handed back
        /// as it is; the flag is not read.
        /// </summary>
        public static UnityEngine.Object Load(UnityEngine.Object obj, bool flag)
        {
            return obj;
        }

        /// <summary>
        /// 加载一个指定的资源.
        /// </summary>
        /// <param name="bundle">资源AssetBundle名称.</param>
        /// <param name="asset">资源名称.</param>
        /// <param name="todo">资源加载完成后的行为.</param>
        public static void Load(string bundle, string asset, Action<UnityEngine.Object> todo)
        {
            OlympusDebug.Log("Resource", "Load bundle = {0}, asset = {1}", bundle, asset);

            if (!loadList.ContainsKey(bundle))
            {
                loadList.Add(bundle, new Dictionary<string, Action<UnityEngine.Object>>(10));
                OlympusDebug.Log("Resource", string.Format("Add new bundle {0} to _loadlist", bundle));
            }

            // A repeated request for the same bundle and asset does not start a second load; the
            // callbacks are chained, so both run in request order with the same object.
            if (loadList[bundle].ContainsKey(asset))
            {
                Action<UnityEngine.Object> orig = loadList[bundle][asset];
                loadList[bundle][asset] = (UnityEngine.Object obj) =>
                {
                    orig(obj);
                    todo(obj);
                };
                OlympusDebug.Log("Resource", "Update _loadlist asset todo");
                return;
            }

            loadList[bundle].Add(asset, todo);
            OlympusDebug.Log("Resource", string.Format("Add new asset {0} to _loadlist", asset));

            // Later requests for a bundle that is already downloading reuse its download.
            if (!loadingWWWs.ContainsKey(bundle))
            {
                string fileName;

                // Example: bundle "AllShaders" on Android reads dataPath +
                // "!/assets/AllShaders.unity3d" inside the application package; other platforms
                // read "AllShaders.unity3d" under the streaming assets folder.
                if (Application.platform == RuntimePlatform.Android)
                {
                    fileName = "jar:file://" + Application.dataPath + "!/assets/" + bundle + ".unity3d";
                }
                else
                {
                    fileName = Path.Combine("file://" + Application.streamingAssetsPath, bundle + ".unity3d");
                }

                loadingWWWs.Add(bundle, new WWW(fileName));
                loadingBundleNames.Add(bundle);
                OlympusDebug.Log("Resource", string.Format("Add new bundle {0} to loadingWWW", bundle));
            }

            // If this bundle is already being extracted, the asset is queued now, because
            // checkWWWIsDone has already walked the load list. A "*" request here is delivered
            // right away.
            if (bundle == currentBundle)
            {
                OlympusDebug.Log("Resource", "bundle is current bundle");
                AssetBundle assetBundle = loadingWWWs[currentBundle].assetBundle;
                AddLoadingAssetForBundle(assetBundle, asset, todo);
            }
        }

        /// <summary>
        /// 添加一个动态加载的资源.
        /// </summary>
        /// <param name="bundle">资源AssetBundle名称.</param>
        /// <param name="asset">资源名称.</param>
        /// <param name="todo">资源加载完成后的行为.</param>
        private static void AddLoadingAssetForBundle(AssetBundle bundle, string asset, Action<UnityEngine.Object> todo)
        {
            OlympusDebug.Log("Resource", "Bundle({0}) is done, add loading asset({1}) for bundle", currentBundle, asset);
            if (asset != "*")
            {
                OlympusDebug.Log("Resource", string.Format("Add asset {0} to _loadingAssets", asset));
                // Named assets load asynchronously; checkAssetIsDone picks them up when each
                // request is done.
                loadingAssets.Add(asset, bundle.LoadAsync(asset, typeof(UnityEngine.Object)));
            }
            else
            {
                OlympusDebug.Log("Resource", "Invoke all asset callbcak");
                foreach (UnityEngine.Object obj in bundle.LoadAll())
                {
                    todo(obj);
                }
                todo(null);
            }
        }

        /// <summary>
        /// 检查WWW资源是否加载完毕.
        /// </summary>
        private static void checkWWWIsDone()
        {
            if (currentBundle != null)
            {
                OlympusDebug.Log("Resource", "check WWW is Done failed, _currentBundle = {0}", currentBundle);
                return;
            }

            // Only the queue head is checked, so bundles are extracted in request order; with
            // queue [A, B], a finished B waits until A is done.
            if (loadingBundleNames.Count > 0)
            {
                string bundle = loadingBundleNames[0];
                if (!loadingWWWs[bundle].isDone)
                {
                    return;
                }
                currentBundle = bundle;
                OlympusDebug.Log("Resource", "bundle {0} is done, set as current bundle", currentBundle);
            }

            if (currentBundle == null)
            {
                return;
            }

            AssetBundle assetBundle = loadingWWWs[currentBundle].assetBundle;
            // A download that produced no bundle is dropped with all its requests; none of its
            // callbacks are called.
            if (assetBundle == null)
            {
                OlympusDebug.Log("Resource", "bundle {0} failed to load, removed", currentBundle);
                loadingWWWs.Remove(currentBundle);
                loadList.Remove(currentBundle);
                loadingBundleNames.Remove(currentBundle);
                currentBundle = null;
                return;
            }

            // Iterates over a copy because a "*" callback runs right here and may call Load, which
            // adds entries to this same dictionary while it is being enumerated.
            foreach (KeyValuePair<string, Action<UnityEngine.Object>> pair in new List<KeyValuePair<string, Action<UnityEngine.Object>>>(loadList[currentBundle]))
            {
                AddLoadingAssetForBundle(assetBundle, pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// 检查资源是否加载完毕.
        /// </summary>
        private static void checkAssetIsDone()
        {
            Dictionary<string, UnityEngine.Object> doneList = new Dictionary<string, UnityEngine.Object>(10);
            // Finished requests are gathered first and removed before any callback runs, since a
            // callback may call Load and add to loadingAssets.
            foreach (KeyValuePair<string, AssetBundleRequest> pair in loadingAssets)
            {
                if (!pair.Value.isDone)
                {
                    continue;
                }
                OlympusDebug.Log("Resource", string.Format("Asset {0} is done", pair.Key));

                doneList.Add(pair.Key, pair.Value.asset);
            }

            foreach (KeyValuePair<string, UnityEngine.Object> pair in doneList)
            {
                OlympusDebug.Log("Resource", string.Format("_loadingAssets remove {0}", pair.Key));

                loadingAssets.Remove(pair.Key);
            }

            foreach (KeyValuePair<string, UnityEngine.Object> pair in doneList)
            {
                OlympusDebug.Log("Resource", "Call {0}/{1} callback, and remove from _loadlist", currentBundle, pair.Key);
                Action<UnityEngine.Object> callback = loadList[currentBundle][pair.Key];
                loadList[currentBundle].Remove(pair.Key);

                // The callback is still called when the asset is missing, and receives null.
                OlympusDebug.Assert(pair.Value != null, string.Format("Resource {0}/{1} is not exist", currentBundle, pair.Key));
				
                callback(pair.Value);
            }

            // With no loads pending the bundle is finished; a bundle that needs only "*" gets here
            // in the same Process call in which it became current.
            if (loadingAssets.Count <= 0)
            {
                AssetBundle assetBundle = loadingWWWs[currentBundle].assetBundle;
                if (reserveBundles.Contains(assetBundle))
                {
                    // Consumes one reservation so the bundle stays loaded for its owner.
                    reserveBundles.Remove(assetBundle);
                }
                else
                {
                    OlympusDebug.Log("Resource", string.Format("bundle {0} unloaded", currentBundle));
                    // Passing false frees the bundle's data but keeps the assets already loaded
                    // from it.
                    assetBundle.Unload(false);
                }

                OlympusDebug.Log("Resource", string.Format("_loadingWWWs and _loadlist remove bundle {0}", currentBundle));
                loadingWWWs.Remove(currentBundle);
                loadList.Remove(currentBundle);
                loadingBundleNames.Remove(currentBundle);
                // Clearing currentBundle lets Process move on to the next queued bundle.
                currentBundle = null;
            }
        }
    }
}
