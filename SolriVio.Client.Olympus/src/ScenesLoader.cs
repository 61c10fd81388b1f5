/*
 * Holds startup while the common scene bundle loads through ResourceLoader.LoadAssetBundle, keeps
 * it in a static field, and then lets initialization continue; the bundle is reserved, so
 * ResourceLoader leaves it loaded.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 场景加载类.
    /// </summary>
    public static class ScenesLoader
    {
        private static AssetBundle assetBundle;

        /// <summary>
        /// 初始化.
        /// </summary>
        public static void Init()
        {
            Initializer.Instance.PauseInit();

            ResourceLoader.LoadAssetBundle("Scenes/SceneCommon", (bunlde) =>
            {
                assetBundle = bunlde;
                Initializer.Instance.ContinueInit();
            });
        }
    }
}
