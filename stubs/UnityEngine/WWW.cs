// Stand-in for the Unity engine (plain replacement written from the callers' use): downloads. http(s) URLs go
// through real HTTP in the background; file:// URLs read the disk. A file:// URL of StreamingAssets/<b>.unity3d
// gives the asset bundle kept in the folder StreamingAssets/<b>/ (see AssetBundle.cs).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private volatile bool done;
        private byte[] bytes;
        private string m_Error;
        private AssetBundle bundle;

        public WWW(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(Uri.UnescapeDataString(url.Substring("file://".Length)));
                done = true;
            }
            else
            {
                Task.Run(() => Download(url));
            }
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? m_Error : null; } }

        public string text
        {
            get
            {
                if (!done || bytes == null)
                {
                    return "";
                }
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public AssetBundle assetBundle { get { return done ? bundle : null; } }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }

        private void ReadFile(string path)
        {
            if (path.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase))
            {
                string folder = path.Substring(0, path.Length - ".unity3d".Length);
                if (Directory.Exists(folder))
                {
                    // Unity decodes the bundle from the downloaded file's bytes, but this stub
                    // builds it from the folder and leaves bytes empty, so text gives an empty
                    // string for a bundle URL.
                    bundle = new AssetBundle(folder);
                    bytes = new byte[0];
                    return;
                }
            }
            if (File.Exists(path))
            {
                bytes = File.ReadAllBytes(path);
            }
            else
            {
                m_Error = "Couldn't open file " + path;
            }
        }

        private async Task Download(string url)
        {
            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            done = true;
        }
    }
}
