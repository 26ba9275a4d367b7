// A plain stand-in for the Unity engine's API: the frame loop (Host, the stand-in's own), time,
// keys, the camera, on-screen text, renderers as plain state, and sounds recorded by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Not Unity's: what the host program calls to load a scene and run it a frame at a time.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<(Object obj, float due)> pending = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static Action build;
        static int frame;

        /// <summary>What the last frame drew and played.</summary>
        public static readonly List<string> Texts = new List<string>(), Sounds = new List<string>();
        public static readonly List<Texture> Textures = new List<Texture>();
        public static bool Quit { get; internal set; }
        internal static bool reload;
        public static float Now => frame * Time.deltaTime;

        /// <summary>Clears everything, then has build make the scene; a level reload calls it again.</summary>
        public static void Load(Action buildScene)
        {
            build = buildScene;
            frame = 0;
            Rebuild();
        }

        static void Rebuild()
        {
            foreach (var go in scene.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            scene.Clear();
            pending.Clear();
            resources.Clear();
            Quit = reload = false;
            build();
        }

        /// <summary>Takes a prefab out of the scene (never started, updated, found or touched); a name makes Resources.Load find it.</summary>
        public static GameObject Asset(GameObject prefab, string resourceName = null)
        {
            void TakeOut(GameObject g)
            {
                scene.Remove(g);
                foreach (var c in g.transform.children) TakeOut(c.gameObject);
            }
            TakeOut(prefab);
            if (resourceName != null) resources[resourceName] = prefab;
            return prefab;
        }

        public static void Frame(params KeyCode[] keys)
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(keys);
            Texts.Clear();
            Textures.Clear();
            Sounds.Clear();
            foreach (var b in Behaviours().Where(b => !b.started && b.enabled))
            {
                b.started = true;
                Call(b, "Start");
            }
            Physics2D.Step();
            foreach (var b in Behaviours().Where(b => b.started)) Call(b, "Update");
            foreach (var b in Behaviours().Where(b => b.started)) Call(b, "OnGUI");
            foreach (var p in pending.Where(p => p.due <= Now + 1e-4f).ToList())
            {
                pending.Remove(p);
                DestroyNow(p.obj);
            }
            frame++;
            if (reload) Rebuild();
        }

        internal static IEnumerable<Component> Components() => scene.SelectMany(g => g.components);

        static List<MonoBehaviour> Behaviours() => Components().OfType<MonoBehaviour>().ToList();

        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Call(b, message, arg);
        }

        // Message methods are found by name, public or private, inherited or not, once for each type and message;
        // disabled behaviours are skipped.
        static void Call(MonoBehaviour b, string message, params object[] args)
        {
            if (b.destroyed || !b.enabled) return;
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                methods[key] = m = m?.GetParameters().Length == args.Length ? m : null;
            }
            if (m == null) return;
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is not null) pending.Add((obj, Now + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnDestroy");
                foreach (var c in go.components) c.destroyed = true;
                go.transform.parent = null;
                scene.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) Call(b, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s per frame in this stub, unlike Unity, where it is the measured length of
        /// the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Equal to the frame count times deltaTime here, so it advances only when Host.Frame runs;
        /// Unity's value measures real time.
        /// </summary>
        public static float realtimeSinceStartup => Host.Now;
    }

    public enum KeyCode { Space, UpArrow, LeftArrow, RightArrow, Escape }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Host.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Host.held.Contains(key) && !Host.heldBefore.Contains(key);
    }

    public static class Application
    {
        /// <summary>
        /// Always 0 in this stub; Unity gives the index of the loaded level.
        /// </summary>
        public static int loadedLevel => 0;
        public static void Quit() => Host.Quit = true;
        /// <summary>
        /// The level number is ignored: this stub rebuilds the same scene at the end of the current
        /// frame, while Unity loads the given level.
        /// </summary>
        public static void LoadLevel(int level) => Host.reload = true;
    }

    public static class Screen
    {
        /// <summary>
        /// A settable field here, while Unity's Screen.width is read-only and reports the real
        /// window width.
        /// </summary>
        public static int width = 1024;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    /// <summary>An orthographic camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, aspect = 16f / 9f;
        /// <summary>
        /// Returns the first Camera component in the scene, enabled or not; Unity's Camera.main
        /// needs an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }
    }

    public static class GUI
    {
        /// <summary>
        /// Position and style are ignored, and the text is only recorded in Host.Texts, whereas
        /// Unity draws it.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Host.Texts.Add(text);
        public static void DrawTexture(Rect position, Texture image) => Host.Textures.Add(image);
    }

    public enum TextAnchor { UpperLeft, UpperCenter }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.white;
    }

    [Serializable]
    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureScale = new Vector2(1, 1), mainTextureOffset;
    }

    public class Renderer : Behaviour { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
        public Material material;
    }

    public class MeshFilter : Component { }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public void Stop() { } // nothing is drawn, so there is nothing to stop
    }

    /// <summary>Sounds are recorded by clip name, not played.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the clip's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Host.Sounds.Add(clip?.name);
    }
}

namespace UnityEngine.UI
{
    // The scripts name this namespace; none of its types are used.
    internal static class Namespace { }
}
