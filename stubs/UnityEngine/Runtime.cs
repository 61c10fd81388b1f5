// Stand-in for the Unity engine (plain replacement written from the callers' use): time driven by the frame
// loop, the application and screen with plain desktop values, input handed in by the host, the console log,
// player preferences kept in a file beside the program, and device information.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float realDelta)
        {
            deltaTime = realDelta * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        private static string streamingAssets;

        internal static bool quitting;

        public static RuntimePlatform platform
        {
            // Returns only WindowsPlayer or LinuxPlayer, depending on the host system. Unity on
            // the phone reports Android, and in the editor it reports an editor value.
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>The folder named StreamingAssets nearest above the program or the working folder, unless the
        /// host set another.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                if (streamingAssets == null)
                {
                    streamingAssets = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory)
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
                }
                return streamingAssets;
            }
            internal set { streamingAssets = value; }
        }

        /// <summary>The folder that holds StreamingAssets.</summary>
        public static string dataPath
        {
            get { return Path.GetDirectoryName(Path.GetFullPath(streamingAssetsPath).TrimEnd(Path.DirectorySeparatorChar)); }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            // This only sets a flag for the host to read. Unity's Quit shuts the player down.
            quitting = true;
        }

        public static void OpenURL(string url)
        {
            // This only logs the address. Unity opens it with the system's default handler, such
            // as the browser.
            Debug.Log("OpenURL " + url);
        }

        private static string FindUp(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "StreamingAssets");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, whereas Unity reports the size of the current window or display.
        /// </summary>
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        F3 = 284,
    }

    /// <summary>Input as the host hands it in (EngineHost.PressKey, EngineHost.SetMouseButton).</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly bool[] mouse = new bool[3];

        /// <summary>
        /// Always zero here, while Unity on a phone reports the accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < mouse.Length && mouse[button];
        }

        internal static void Press(KeyCode key)
        {
            down.Add(key);
            pressed.Add(key);
        }

        internal static void SetMouse(int button, bool held)
        {
            mouse[button] = held;
        }

        /// <summary>A key pressed in a frame reads as down in that frame and as up in the next.</summary>
        internal static void EndFrame()
        {
            up.Clear();
            foreach (KeyCode key in pressed)
            {
                if (down.Contains(key))
                {
                    up.Add(key);
                }
            }
            pressed.RemoveWhere(up.Contains);
            down.Clear();
        }
    }

    public static class Debug
    {
        /// <summary>False: the stand-in runs as the phone's release build, not a development build.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }
    }

    /// <summary>Preferences kept in PlayerPrefs.json beside the program, written at each change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static int GetInt(string key)
        {
            return int.TryParse(GetString(key), out int value) ? value : 0;
        }

        public static float GetFloat(string key)
        {
            return float.TryParse(GetString(key), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out float value) ? value : 0f;
        }

        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed text, whereas Unity reports the device's own model.
        /// </summary>
        public static string deviceModel { get { return "Desktop"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static bool supportsRenderTextures { get { return true; } }

        /// <summary>Stable for this machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                // A SHA-1 of the machine and user names, so it changes if either changes. Unity
                // takes the identifier from the device itself.
                byte[] hash = System.Security.Cryptography.SHA1.HashData(
                    System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class GUI
    {
        /// <summary>Immediate-mode GUI is not drawn: a button is never clicked.</summary>
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing, so dest keeps its contents. Unity draws source into dest through the
        /// material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Casts against the bounds of enabled colliders of active objects in the layer mask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool hit = false;
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    // Only the axis-aligned bounds are tested, so a ray can hit the empty corners
                    // of a sphere's box. Unity tests the collider's true shape.
                    if (c.enabled && c.bounds.IntersectRay(origin, dir, out float distance) && distance <= best)
                    {
                        best = distance;
                        hit = true;
                        hitInfo = new RaycastHit { collider = c, point = origin + dir * distance };
                    }
                }
            }
            return hit;
        }
    }
}
