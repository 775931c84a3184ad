// Stand-in for Unity's engine: the player loop (Host), coroutines, Time, Application, Debug, Screen, Input, GUI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Stand-in only: what the Unity player does around the scripts. The host sets it up and runs the frames.
    public static class Host
    {
        public static List<string> Scenes = new List<string>();
        public static Action<string> SceneBuilder;
        public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static float FrameTime = 0.02f;
        public static bool QuitRequested { get; private set; }
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static int Frame { get; private set; }

        internal class Pending { public MonoBehaviour owner; public string method; public float due; public Object target; }
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Pending> destroys = new List<Pending>();
        static string levelToLoad;
        static AsyncOperation levelOp;
        static bool quitting, inTick;
        static int stamp;
        static double now;
        internal static HashSet<string> pressedNext = new HashSet<string>(), pressed = new HashSet<string>();
        internal static Dictionary<int, string> typedNext = new Dictionary<int, string>(), typed = new Dictionary<int, string>();
        internal static int guiField;

        // The button of that label (GUI, GUILayout, SelectionGrid) reports a press on the next frame.
        public static void PressButton(string label) { pressedNext.Add(label); }
        // On the next frame, the text field drawn index-th (0-based, in drawing order) gives back this text.
        public static void TypeInto(int index, string text) { typedNext[index] = text; }

        // Stand-in only: a prefab the project holds, which Resources.Load(path) gives. build makes its children
        // (parent each child before adding its components); the whole tree is an asset, outside the scene.
        public static GameObject AddPrefab(string path, Action<GameObject> build)
        {
            var root = new GameObject(System.IO.Path.GetFileName(path), true);
            build(root);
            foreach (var g in root.transform.Subtree().ToList())
            {
                live.Remove(g);
                g.isAsset = true;
                foreach (var c in g.components) c.isAsset = true;
            }
            Resources.cache[(path, typeof(Object))] = Resources.cache[(path, typeof(GameObject))] = root;
            return root;
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Tick(); }

        public static void Tick()
        {
            inTick = true;
            LoadPendingLevel(false);
            Frame++;
            now += FrameTime;
            Time.deltaTime = FrameTime;
            Time.time = Time.fixedTime = (float)now;
            (pressed, pressedNext) = (pressedNext, pressed);
            (typed, typedNext) = (typedNext, typed);

            foreach (var b in Behaviours()) if (!b.started && b.awoken && Runs(b)) { b.started = true; Call(b, "Start"); }
            // FixedUpdate is called exactly once per Tick, and Time.fixedTime always equals
            // Time.time. Unity instead runs FixedUpdate on a fixed timestep, so zero, one or
            // several times in a frame, with its own fixedTime.
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "FixedUpdate");
            RunCoroutines(c => c.wait is WaitForFixedUpdate);
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "Update");
            foreach (var p in invokes.Where(p => p.due <= Time.time).ToList())
            {
                invokes.Remove(p);
                if (p.owner != null && !Call(p.owner, p.method))
                    Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
            }
            RunCoroutines(Ready);
            guiField = 0;
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Call(b, "OnGUI");
            RunCoroutines(c => c.wait is WaitForEndOfFrame);

            foreach (var p in destroys.Where(p => p.due <= Time.time).ToList()) { destroys.Remove(p); DestroyNow(p.target); }
            LoadPendingLevel(true);
            pressed.Clear();
            typed.Clear();
            KeysDown.Clear();
            KeysUp.Clear();
            inTick = false;
            if (quitting) SendQuit();
        }

        static void SendQuit()
        {
            quitting = false;
            foreach (var b in Behaviours()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Everything goes: objects, coroutines, invokes, time, level. For a fresh start (tests).
        public static void Reset()
        {
            foreach (var go in live.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            live.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); Exceptions.Clear();
            pressed.Clear(); pressedNext.Clear(); typed.Clear(); typedNext.Clear(); KeysDown.Clear(); KeysUp.Clear();
            Time.time = Time.deltaTime = Time.fixedTime = 0f;
            now = 0;
            Frame = 0;
            levelToLoad = null; levelOp = null; quitting = false; QuitRequested = false;
            Application.loadedLevel = -1; Application.loadedLevelName = "";
            Resources.cache.Clear();
            PlayerPrefs.Forget();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return live.Where(g => !g.destroyed).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }
        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go.activeInHierarchy; }

        // Messages: a method of that name on the object's type or a base type, private too, with the argument or none.
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly object NoArg = new object();

        internal static bool Call(Object target, string method) { return Call(target, method, NoArg); }
        internal static bool Call(Object target, string method, object arg)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, method), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == method && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                methods[(type, method)] = found = list.ToArray();
            }
            MethodInfo chosen = null;
            object[] args = null;
            if (arg != NoArg)
            {
                chosen = found.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null
                    ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
                args = new[] { arg };
            }
            if (chosen == null) { chosen = found.FirstOrDefault(m => m.GetParameters().Length == 0); args = null; }
            if (chosen == null) return false;
            try
            {
                var result = chosen.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.go.activeInHierarchy) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e);
        }

        internal static void Send(IEnumerable<GameObject> objects, string method, object arg, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in objects.ToList())
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) received |= hasArg ? Call(c, method, arg) : Call(c, method);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        internal static void ChangeActivation(GameObject root, Action change)
        {
            var objects = root.transform.Subtree().ToList();
            var before = objects.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].activeInHierarchy == before[i] || objects[i].destroyed) continue;
                if (before[i]) foreach (var c in objects[i].components.ToArray()) c.Deactivate();
                else objects[i].Activate();
            }
        }

        internal static void QueueDestroy(Object obj, float due) { destroys.Add(new Pending { target = obj, due = due }); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var objects = go.transform.Subtree().ToList();
                foreach (var g in objects) if (g.activeInHierarchy) foreach (var c in g.components.ToArray()) c.Deactivate();
                foreach (var g in objects)
                {
                    foreach (var c in g.components.ToArray()) Gone(c);
                    g.destroyed = true;
                    live.Remove(g);
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c.go.activeInHierarchy) c.Deactivate();
                Gone(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Gone(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.destroyed = true;
        }

        internal static void RequestLevel(string name, AsyncOperation op)
        {
            if (!Scenes.Contains(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            levelToLoad = name;
            levelOp = op;
        }

        // The flag is up at once; the scripts hear OnApplicationQuit at the end of the frame.
        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = quitting = true;
            if (!inTick) SendQuit();
        }

        // A level asked for during a frame is loaded at its end; an asynchronous one at the start of the next frame.
        static void LoadPendingLevel(bool endOfFrame)
        {
            if (levelToLoad == null || (endOfFrame && levelOp != null)) return;
            string name = levelToLoad;
            var op = levelOp;
            levelToLoad = null; levelOp = null;
            foreach (var go in live.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            destroys.RemoveAll(p => p.target.destroyed);
            Application.loadedLevel = Scenes.IndexOf(name);
            Application.loadedLevelName = name;
            SceneBuilder?.Invoke(name);
            foreach (var b in Behaviours()) if (Runs(b)) Call(b, "OnLevelWasLoaded", Application.loadedLevel);
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more || c.owner == null) { c.done = true; return; }
            c.wait = c.routine.Current;
            c.frame = Frame;
            c.stamp = ++stamp;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            else if (c.wait is IEnumerator nested) c.wait = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame >= Frame) return false;
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.until;
                case WaitForFixedUpdate _: case WaitForEndOfFrame _: return false;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case Coroutine nested: return nested.done;
                default: return true;
            }
        }

        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            int start = stamp;
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner == null) { c.done = true; continue; }
                if (c.stamp <= start && ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame, stamp;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone;
        public float progress { get; internal set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Spanish = 34 }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, which gives true when the game runs inside the
        /// Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// Always English here, whereas Unity reports the language of the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>
        /// Only stored: the stub's frame length comes from Host.FrameTime alone, whereas in Unity
        /// this setting limits how fast frames are rendered.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityEngineStandIn");
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name) { Host.RequestLevel(name, null); }
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            Host.RequestLevel(levelName, op);
            return op;
        }
        public static void Quit() { Host.RequestQuit(); }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here, whereas in Unity it is true only in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        /// <summary>
        /// The new size shows at once in width and height here, whereas Unity applies a resolution
        /// change only when the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum KeyCode { Tab = 9, Return = 13, Escape = 27, KeypadEnter = 271 }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; }
        public static bool GetKeyDown(KeyCode key) { return Host.KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Host.KeysUp.Contains(key); }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        /// <summary>
        /// The rectangle is ignored and a press is matched by label text alone, as set through
        /// Host.PressButton, so two buttons with the same label both report it. Unity instead
        /// reports a click inside the given rectangle.
        /// </summary>
        public static bool Button(Rect position, string text) { return Host.pressed.Contains(text); }
        public static string TextField(Rect position, string text, int maxLength) { return Field(text, maxLength); }
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return Field(password, maxLength); }
        public static string TextArea(Rect position, string text, int maxLength) { return Field(text, maxLength); }

        internal static string Field(string text, int maxLength)
        {
            if (!Host.typed.TryGetValue(Host.guiField++, out var typed)) return text;
            return maxLength > 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// These layout calls, and Label below, do nothing in this stub, whereas in Unity they
        /// arrange and draw the controls.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        /// <summary>
        /// As with GUI.Button here, a press is matched by label text, not by a click on a drawn
        /// button.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return Host.pressed.Contains(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field(text, 0); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            // The selection changes only when a label in texts was pressed through
            // Host.PressButton. The first matching index wins, so duplicate labels select the
            // lowest one.
            int i = Array.FindIndex(texts, t => Host.pressed.Contains(t));
            return i >= 0 ? i : selected;
        }
    }
}
