// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Time, Screen, Application, Debug, Resources, scenes, GUILayout, Camera, renderers, materials, sprites, particles, attributes and small enums. Not the engine: no rendering, audio or physics simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        internal static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 by 1920 here, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The platform is always Android and the version always 1.0 here, unlike Unity, which
        /// reports the platform it runs on and the build's version.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static void OpenURL(string url) => EngineHost.Print("url " + url);

        public static void Quit()
        {
            EngineHost.Print("quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Debug
    {
        public static bool isDebugBuild => EngineHost.IsDebugBuild;
        public static void Log(object message, Object context = null) => EngineHost.Print("log " + message);
        public static void LogError(object message, Object context = null) => EngineHost.Print("error " + message);
        /// <summary>
        /// DrawRay and DrawLine draw nothing here; in Unity they draw lines in the editor's Scene
        /// view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
    }

    /// <summary>What the host registered with EngineHost.RegisterResource.</summary>
    public static class Resources
    {
        public static Object Load(string path) => EngineHost.resources.TryGetValue(path, out Object o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>Assets registered as "folder/...", in registration order.</summary>
        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var list = new List<T>();
            foreach (var pair in EngineHost.resources)
            {
                if (pair.Key.StartsWith(folder + "/") && pair.Value is T t) list.Add(t);
            }
            return list.ToArray();
        }
    }

    public static class GUILayout
    {
        /// <summary>The text of the last label drawn.</summary>
        public static string LastLabel { get; internal set; }
        /// <summary>
        /// Only records the text and draws nothing, unlike Unity, which draws the label during
        /// OnGUI.
        /// </summary>
        public static void Label(string text) => LastLabel = text;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    /// <summary>A named image; the host makes one with new Sprite(name).</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly HashSet<string> keywords = new HashSet<string>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public Vector2 mainTextureOffset;

        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            keywords.UnionWith(source.keywords);
            floats = new Dictionary<int, float>(source.floats);
            colors = new Dictionary<int, Color>(source.colors);
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetFloat(int property, float value) => floats[property] = value;
        public void SetColor(int property, Color value) => colors[property] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public int sortingOrder;
        [NotCopied] bool ownCopy;

        /// <summary>Makes the renderer's own copy of sharedMaterial the first time.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    ownCopy = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownCopy = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>IsAlive is false once duration seconds have passed since the object was activated.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5;
        [NotCopied] double startTime;

        internal override void OnActivated() => startTime = Time.now;
        /// <summary>
        /// Only the time since activation counts here; Unity's IsAlive also depends on live
        /// particles and on looping.
        /// </summary>
        public bool IsAlive() => Time.now - startTime < duration;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>Orthographic camera over a 1080x1920 screen.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>
        /// Both conversions always map as an orthographic camera looking along z, ignoring the
        /// orthographic flag, the camera's rotation and its viewport rect. Unity uses the camera's
        /// full projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the registered scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
    }
}
