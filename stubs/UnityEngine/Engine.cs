// Stand-in for the Unity engine (not Unity's code): time, input, logging, files, assets, the
// camera and the plain components. Nothing is rendered or played: the host prints state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly HashSet<int> down = new HashSet<int>();
        internal static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static Touch[] touches { get { return touchList.ToArray(); } }

        internal static void EndFrame()
        {
            down.Clear();
            touchList.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Prints to standard output with a plain prefix, unlike Unity, which writes to its console
        /// and log with a stack trace.
        /// </summary>
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_PATH, else a folder under the user's local data.</summary>
        public static string persistentDataPath { get { return Host.PersistentDataPath(); } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and assignable, unlike Unity, where these are read-only and report
        /// the real screen.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Resources
    {
        /// <summary>An asset the host registered under the path, else a text file under Resources/
        /// beside the program (any extension) as a TextAsset; missing art loads as null.</summary>
        public static Object Load(string path)
        {
            if (Host.Assets.TryGetValue(path, out Object asset)) return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            // The first file with the name under any extension comes back as a TextAsset, so
            // Load<AudioClip> gives null even when a sound file is there; Unity loads the asset by
            // its type.
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>A new asset whose list fields start empty, as Unity's serializer leaves them.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var asset = new T();
            foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
                if (f.GetValue(asset) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(asset, Activator.CreateInstance(f.FieldType));
            return asset;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The enabled camera on the active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            // Maps as an unrotated orthographic camera, ignoring the orthographic flag and the
            // rotation; Unity uses the camera's full projection.
            return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (s.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, c.y + (s.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + s.z);
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Sprite : Object
    {
        /// <summary>A blank sprite: the placeholder for missing art.</summary>
        public static Sprite Blank(string name) { return new Sprite { name = name }; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName = "Default";
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets the flag: withChildren is ignored and nothing is emitted, whereas Unity plays
        /// the child systems too when it is true.
        /// </summary>
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
    }

    /// <summary>An HTTP GET run in the background; a coroutine that yields it waits until it is done.</summary>
    public class WWW
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Task _task;

        public WWW(string url)
        {
            this.url = url;
            _task = Fetch();
        }

        private async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await Client.GetAsync(url).ConfigureAwait(false))
                {
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                text = "";
            }
        }

        public string url { get; }
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertions; the game names the namespace but calls none of them.</summary>
    public static class Assert
    {
    }
}
