// Player (the program that plays the engine's part): the first scene. Unity would load it from the game's
// scene file; here its objects (Splash, and Core with the start's scripts) and their components are made
// in code, and each frame is run at the frame rate the scripts ask for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SolriVio.Client.Olympus;
using UnityEngine;

namespace SolriVio.Player
{
    public static class FirstScene
    {
        /// <summary>The client version the scene's ClientVersion holds (set in the scene in Unity).</summary>
        public const string Version = "1.0.0";

        /// <summary>Frames per second while no script has set Application.targetFrameRate.</summary>
        private const int DefaultFrameRate = 30;

        /// <summary>The folder that holds StreamingAssets: the clone's root, found upwards from the program.</summary>
        public static string Root { get; private set; }

        public static float FrameTime
        {
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : DefaultFrameRate); }
        }

        /// <summary>Sets the folders, loads the scripts' assemblies and makes the first scene's objects.</summary>
        public static void Setup()
        {
            Root = FindRoot(AppContext.BaseDirectory);
            Directory.SetCurrentDirectory(Root);
            EngineHost.StreamingAssetsPath = Path.Combine(Root, "StreamingAssets");
            LoadScriptAssemblies(typeof(FirstScene).Assembly, new HashSet<string>());

            // The splash screen is up until the GUI covers it; SplashDisplayer fits its texture.
            GameObject splash = new GameObject("Splash");
            splash.AddComponent<UIPanel>();
            splash.AddComponent<SplashDisplayer>();
            makeChild(splash, "Texture").AddComponent<UITexture>();

            // One object holds the scripts, so they wake in this order: TencentCallback before
            // MessageMonitor, which subscribes to it.
            GameObject core = new GameObject("Core");
            core.SetActive(false);
            core.AddComponent<Main>();
            core.AddComponent<TencentCallback>();
            core.AddComponent<MessageMonitor>();
            // Disabled until LoginEnterPanel.checkCanLogin enables it.
            core.AddComponent<LoginCharacter>().enabled = false;
            core.AddComponent<NewbieGuideMonitor>();
            core.AddComponent<SystemInfoCollector>();
            core.AddComponent<ClientVersion>().Version = Version;
            makeChild(core, "BGMusic").AddComponent<AudioSource>();
            core.AddComponent<BGMusicPlayer>();
            core.AddComponent<GlobalSettingManager>();
            core.AddComponent<AppCPAWrapper>();
            core.AddComponent<QuitMonitor>();
            core.AddComponent<Initializer>().splashRoot = splash;
            core.SetActive(true);
        }

        public static void RunFrame()
        {
            EngineHost.RunFrame(FrameTime);
        }

        public static string FindRoot(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets")))
                {
                    return d.FullName;
                }
            }
            throw new DirectoryNotFoundException("No StreamingAssets folder above " + start);
        }

        /// <summary>Unity has every script assembly loaded from the start, and ConfigManager registers the
        /// config classes of the assemblies loaded when it is first used: so they are all loaded now.</summary>
        private static void LoadScriptAssemblies(Assembly assembly, HashSet<string> loaded)
        {
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                if (loaded.Add(name.Name) && File.Exists(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")))
                {
                    LoadScriptAssemblies(Assembly.Load(name), loaded);
                }
            }
        }

        private static GameObject makeChild(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }
    }
}
