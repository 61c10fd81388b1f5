/*
 * Holds startup while the bundle of all shaders loads, keeps it, and resumes initialization;
 * GetShader then looks shaders up in it by name.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Shader加载类.
    /// </summary>
    public static class ShadersLoader
    {
        private static AssetBundle assetBundle;

        /// <summary>
        /// 初始化.
        /// </summary>
        public static void Init()
        {
            Initializer.Instance.PauseInit();

            ResourceLoader.LoadAssetBundle("AllShaders", (bunlde) =>
            {
                assetBundle = bunlde;
                Initializer.Instance.ContinueInit();
            });
        }

        /// <summary>
        /// 获取Shader.
        /// </summary>
        public static Shader GetShader(string shaderName)
        {
            // Works only after Init's callback has stored the bundle; before that assetBundle is
            // null.
            return assetBundle.Load(shaderName, typeof(Shader)) as Shader;
        }
    }
}
