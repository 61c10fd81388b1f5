/*
 * Loads the common audio bundle during startup and serves audio clips from it by name.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// 音效加载类.
    /// </summary>
    public static class AudiosLoader
    {
        private static AssetBundle assetBundle;

        /// <summary>
        /// 初始化.
        /// </summary>
        public static void Init()
        {
            // Startup is held until the bundle callback stores the bundle and resumes it;
            // assetBundle stays null until then, so GetAudioClip only works after that callback
            // has run.
            Initializer.Instance.PauseInit();

            ResourceLoader.LoadAssetBundle("Audios/Common", (bunlde) =>
            {
                assetBundle = bunlde;
                Initializer.Instance.ContinueInit();
            });
        }

        /// <summary>
        /// 获取音效.
        /// </summary>
        public static AudioClip GetAudioClip(string audioName)
        {
            return assetBundle.Load(audioName, typeof(AudioClip)) as AudioClip;
        }
    }
}
