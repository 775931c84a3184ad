// Stand-in for Unity's engine: what it reads and writes (Resources, PlayerPrefs, WWW).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Assets are the files under Host.ResourcesFolder, by path without extension; missing art is a blank placeholder.
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (cache.TryGetValue((path, systemTypeInstance), out var asset)) return asset;
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            // With the type Object, a file that is found always comes back as a TextAsset of its
            // text, whatever it holds, and a path with no file gives a blank GameObject; Unity
            // returns the asset the file holds, or null.
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) asset = Text(file);
            else if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) asset = new GameObject(name, true);
            else if (systemTypeInstance == typeof(Material)) asset = new Material { name = name };
            else if (systemTypeInstance == typeof(AudioClip)) asset = new AudioClip { name = name };
            else if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) asset = new Texture2D { name = name };
            if (asset != null) { asset.isAsset = true; cache[(path, systemTypeInstance)] = asset; }
            return asset;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Host.ResourcesFolder, path);
            if (!Directory.Exists(dir) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return new Object[0];
            // Only TextAssets are made, new ones on each call, and any other type gives an empty
            // array; Unity returns every asset of the asked type.
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).Select(Text).ToArray();
        }

        /// <summary>
        /// Nothing is unloaded: the cache keeps every asset it has loaded, unlike Unity, which
        /// frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        static string FindFile(string path)
        {
            var dir = Path.Combine(Host.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        static Object Text(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file), isAsset = true };
        }
    }

    // Kept in a file under Application.persistentDataPath: read on first use, written on Save().
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Forget() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = "i:" + value; }
        public static void SetString(string key, string value) { Values[key] = "s:" + value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    // A real HTTP request, started at construction: a GET, or a POST of the given bytes.
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData) { request = Fetch(url, postData); }

        async Task Fetch(string url, byte[] postData)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null) response = await client.GetAsync(url).ConfigureAwait(false);
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    response = await client.PostAsync(url, content).ConfigureAwait(false);
                }
                using (response)
                {
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e.Message; }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? data : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(data) : ""; } }
        /// <summary>
        /// Any non-empty response gives a new blank 0 by 0 texture at each read; Unity decodes the
        /// image data.
        /// </summary>
        public Texture2D texture { get { return isDone && data.Length > 0 ? new Texture2D() : null; } }
        public void Dispose() { }
    }
}
