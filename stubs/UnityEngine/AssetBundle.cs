// Stand-in for the Unity engine (plain replacement written from the callers' use): an asset bundle is the
// folder StreamingAssets/<bundle>/, one file per asset, named by the file name up to its first dot. What a
// file gives follows its extension (VIEWS.md): text files give a TextAsset, .view files a GameObject asset,
// art files a blank placeholder of their kind. Loading the same name twice gives the same object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string folder;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(string folder)
        {
            this.folder = folder;
            name = Path.GetFileName(folder);
        }

        internal static string Stem(string assetName)
        {
            string file = Path.GetFileName(assetName);
            int dot = file.IndexOf('.');
            return dot > 0 ? file.Substring(0, dot) : file;
        }

        /// <summary>The asset of that name that is of the asked type; a blank one of that type when the bundle has
        /// none (missing art), or null when the asked type is not a kind of asset that can be made blank.</summary>
        public Object Load(string name, Type type)
        {
            string stem = Stem(name);
            foreach (string file in Files())
            {
                if (string.Equals(Stem(file), stem, StringComparison.OrdinalIgnoreCase))
                {
                    Object asset = LoadFile(file);
                    if (asset != null && type.IsInstanceOfType(asset))
                    {
                        return asset;
                    }
                }
            }
            return Placeholder(stem, type);
        }

        public Object[] LoadAll()
        {
            List<Object> all = new List<Object>();
            foreach (string file in Files())
            {
                Object asset = LoadFile(file);
                if (asset != null)
                {
                    all.Add(asset);
                }
            }
            return all.ToArray();
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = Load(name, type) };
        }

        /// <summary>Forgets the loaded assets; with true they are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    Engine.DestroyNow(asset);
                }
            }
            loaded.Clear();
        }

        private IEnumerable<string> Files()
        {
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }
            string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        private Object LoadFile(string path)
        {
            string key = Path.GetRelativePath(folder, path);
            if (loaded.TryGetValue(key, out Object asset))
            {
                return asset;
            }
            string stem = Stem(path);
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".view":
                    asset = ViewReader.Read(path);
                    break;
                case ".png":
                case ".jpg":
                case ".tga":
                case ".psd":
                    Texture2D texture = new Texture2D();
                    int[] size = ImageSize(path);
                    texture.Resize(size[0], size[1]);
                    asset = texture;
                    break;
                case ".anim":
                    // First line: the length in seconds; each further line an event: TIME FUNCTION [ARGUMENT].
                    string[] animLines = File.ReadAllLines(path);
                    float.TryParse(animLines.Length > 0 ? animLines[0].Trim() : "", NumberStyles.Float, CultureInfo.InvariantCulture, out float length);
                    AnimationClip animClip = new AnimationClip { length = length };
                    for (int i = 1; i < animLines.Length; i++)
                    {
                        string[] parts = animLines[i].Trim().Split(' ', 3);
                        if (parts.Length >= 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float at))
                        {
                            animClip.events.Add((at, parts[1], parts.Length > 2 ? parts[2] : null));
                        }
                    }
                    asset = animClip;
                    break;
                case ".wav":
                case ".ogg":
                case ".mp3":
                    asset = new AudioClip();
                    break;
                case ".shader":
                    asset = new Shader();
                    break;
                case ".mat":
                    asset = new Material((Shader)null);
                    break;
                case ".ttf":
                case ".otf":
                case ".fontsettings":
                    asset = new Font();
                    break;
                default:
                    string text = File.ReadAllText(path);
                    asset = new TextAsset { text = text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text };
                    break;
            }
            if (asset != null)
            {
                if (!(asset is GameObject))
                {
                    asset.name = stem;
                }
                loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>Width and height from a PNG header, or "W H" written in the file; 1 x 1 otherwise.</summary>
        private static int[] ImageSize(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return new int[] { BigEndian(data, 16), BigEndian(data, 20) };
            }
            string[] parts = System.Text.Encoding.ASCII.GetString(data).Split(new[] { ' ', 'x', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2 && int.TryParse(parts[0], out int w) && int.TryParse(parts[1], out int h))
            {
                return new int[] { w, h };
            }
            return new int[] { 1, 1 };
        }

        private static int BigEndian(byte[] data, int at)
        {
            return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
        }

        private Object Placeholder(string stem, Type type)
        {
            if (loaded.TryGetValue(stem + "#" + type.Name, out Object asset))
            {
                return asset;
            }
            if (type == typeof(Material))
            {
                asset = new Material((Shader)null);
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = new Texture2D(1, 1, TextureFormat.ARGB32, false, false);
            }
            else if (type == typeof(AudioClip) || type == typeof(AnimationClip) || type == typeof(Shader) || type == typeof(Font))
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            if (asset != null)
            {
                asset.name = stem;
                loaded[stem + "#" + type.Name] = asset;
            }
            return asset;
        }
    }
}
