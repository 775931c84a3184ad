// Stand-in for Unity's engine: the scene objects (Object, GameObject, Component, Transform, MonoBehaviour and the built-in components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { Self = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;
        internal bool isAsset;
        string objectName = "";

        public string name
        {
            get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
            set { if (this is Component c && (object)c.go != null) c.go.name = value; else objectName = value ?? ""; }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj != null) Host.QueueDestroy(obj, Time.time + t); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.transform.Root().go.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Host.live.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = Instantiate(original);
            var t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }

        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.go;
            if (go == null) return Copier.CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            var root = Copier.CloneTree(go, null, map);
            root.name = go.name + "(Clone)";
            Copier.CopyFields(map);
            foreach (var g in root.transform.Subtree()) if (g.activeInHierarchy) g.Activate();
            return map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            components.Add(new Transform { go = this, isAsset = asset });
            if (!asset) Host.live.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && !isAsset && (transform.parent == null || transform.parent.go.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            Host.ChangeActivation(this, () => activeSelfFlag = value);
        }

        public void SetActiveRecursively(bool state)
        {
            Host.ChangeActivation(this, () => { foreach (var g in transform.Subtree()) g.activeSelfFlag = state; });
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        internal Component AddComponent(Type type)
        {
            var c = Attach(type);
            if (activeInHierarchy) c.Activate();
            return c;
        }
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            c.isAsset = isAsset;
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>() where T : Component { return transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return transform.GetComponentsInChildren<T>(false); }

        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            Host.Send(transform.Subtree().Where(g => g.activeInHierarchy), methodName, parameter, true, options);
        }

        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in Host.live)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0 && parts[i] != ""; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if ((i < 0 || parts[i] == "") && (!rooted || t.parent == null)) return go;
            }
            return null;
        }

        // The tag a scene or prefab gives the object ("Untagged" unless set).
        public string tag = "Untagged";

        // The first active object of the scene carrying that tag.
        public static GameObject FindGameObjectWithTag(string tag) { return Host.live.FirstOrDefault(g => !g.destroyed && g.tag == tag && g.activeInHierarchy); }

        internal void Activate()
        {
            foreach (var c in components.ToArray()) if (!c.destroyed) c.Activate();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
        public Collider collider { get { return go.GetComponent<Collider>(); } }
        public Camera camera { get { return go.GetComponent<Camera>(); } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return transform.Subtree().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Host.Send(go.activeInHierarchy ? new[] { go } : new GameObject[0], methodName, value, true, options);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy) Host.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override void Activate()
        {
            if (!awoken) { awoken = true; Host.Call(this, "Awake"); }
            if (enabled && !destroyed && go.activeInHierarchy) Host.Call(this, "OnEnable");
        }
        internal override void Deactivate()
        {
            if (awoken && enabled) Host.Call(this, "OnDisable");
            StopAllCoroutines();
        }

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Host.StartCoroutine(this, routine);
        }
        public void StopAllCoroutines() { foreach (var c in Host.coroutines) if (c.owner == this) c.done = true; }
        // As in Unity, a stop by name only stops coroutines started by name; the scripts start them all with an IEnumerator.
        public void StopCoroutine(string methodName) { }

        public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Pending { owner = this, method = methodName, due = Time.time + time }); }
        public void CancelInvoke() { Host.invokes.RemoveAll(p => p.owner == this); }
        public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(p => p.owner == this && p.method == methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentT;
        Vector3 localPos, scale = Vector3.one;
        Quaternion rot = Quaternion.identity;

        public Transform parent
        {
            get { return parentT; }
            set
            {
                if ((object)value == parentT) return;
                var world = position;
                Host.ChangeActivation(go, () =>
                {
                    parentT?.children.Remove(this);
                    parentT = value;
                    value?.children.Add(this);
                });
                position = world;
            }
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 position
        {
            // World position is only the sum of the local positions up the parent chain, so a
            // parent's rotation and scale never move its children, unlike in Unity.
            get { return parentT == null ? localPos : parentT.position + localPos; }
            set { localPos = parentT == null ? value : value - parentT.position; }
        }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        /// <summary>
        /// The rotation is never combined with the parents', so it gives the local rotation where
        /// Unity gives the world one; Translate and Rotate work from this same local value.
        /// </summary>
        public Quaternion rotation { get { return rot; } set { rot = value; } }

        public int childCount { get { return children.Count; } }
        public int GetChildCount() { return children.Count; }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Walks a copy taken at the call, so children added or removed during the loop are not
        /// seen; Unity's enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Transform FindChild(string name) { return Find(name); }
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { rot = Quaternion.Mul(rot, Quaternion.Euler(xAngle, yAngle, zAngle)); }
        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            var q = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
            rot = relativeTo == Space.Self ? Quaternion.Mul(rot, q) : Quaternion.Mul(q, rot);
        }
        public void Rotate(Vector3 axis, float angle) { rot = Quaternion.Mul(rot, Quaternion.AngleAxis(angle, axis)); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + Quaternion.Mul(q, position - point);
            rot = Quaternion.Mul(q, rot);
        }
        public void Translate(Vector3 translation) { position = position + Quaternion.Mul(rot, translation); }

        internal Transform Root() { var t = this; while (t.parentT != null) t = t.parentT; return t; }
        internal IEnumerable<GameObject> Subtree()
        {
            yield return go;
            foreach (var c in children.ToArray())
                foreach (var g in c.Subtree()) yield return g;
        }
        internal void CopyFrom(Transform t) { localPos = t.localPos; scale = t.scale; rot = t.rot; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True whenever the renderer is enabled in an active object; Unity's isVisible also needs
        /// some camera to see it.
        /// </summary>
        public bool isVisible { get { return enabled && go.activeInHierarchy; } }
        public Material material { get; set; } = new Material();
        /// <summary>
        /// material and sharedMaterial are one object here, so a change through either shows in
        /// both; in Unity, reading material gives the renderer its own copy of the shared material.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; }
        public float startLifetime { get; set; }
        public float startSize { get; set; }
        public void Stop() { }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first enabled camera found and ignores tags; Unity's Camera.main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }
        public static Camera mainCamera { get { return main; } }
        public float orthographicSize { get; set; } = 5f;
        public int pixelHeight { get { return Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        // An orthographic camera looking along +z.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float aspect = (float)pixelWidth / pixelHeight;
            var p = transform.position;
            return new Vector3(p.x + (position.x / pixelWidth * 2f - 1f) * orthographicSize * aspect,
                p.y + (position.y / pixelHeight * 2f - 1f) * orthographicSize, p.z + position.z);
        }
    }

    // No sound is made: a source keeps the clip it plays, and clips are blank placeholders.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying then stays true until Stop, for non-looping clips too; in Unity it turns false
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }
    public class AudioClip : Object { }

    public class Material : Object { }
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }
    public class Texture2D : Texture { }
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
        public int vertexCount { get { return vertices?.Length ?? 0; } }
        public void Optimize() { }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    // Instantiate: a copy of the object, its children and its components' fields.
    static class Copier
    {
        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.isAsset = false;
            return copy;
        }

        internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { activeSelfFlag = src.activeSelfFlag, tag = src.tag };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            if (parent != null) { parent.children.Add(go.transform); go.transform.parentT = parent; }
            foreach (var c in src.components.Skip(1))
                if (!c.destroyed) map[c] = go.Attach(c.GetType());
            foreach (var child in src.transform.children.ToArray())
                if (!child.destroyed) CloneTree(child.go, go.transform, map);
            return go;
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map.ToArray())
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                for (var type = pair.Key.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        CopyField(f, pair.Key, pair.Value, map);
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
            }
        }

        // Serialized fields (public or [SerializeField]) are copied, their arrays and lists too; other fields keep
        // only their values and object references, as a fresh instance's collections are its own.
        static void CopyField(FieldInfo f, object src, object dst, Dictionary<Object, Object> map)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return;
            var v = f.GetValue(src);
            bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.DeclaringType.Assembly == typeof(Object).Assembly;
            // Unlike Unity, whose Instantiate gives non-serialized fields their initial values,
            // private fields are copied here too; and an object of a plain class, or a collection
            // that is neither an array nor a generic list, such as a dictionary, ends up shared by
            // both objects, where Unity gives the copy its own serialized data or leaves the field
            // unserialized.
            if (v is Object o) f.SetValue(dst, map.TryGetValue(o, out var m) ? m : o);
            else if (v == null || f.FieldType.IsValueType || v is string) f.SetValue(dst, v);
            else if (!serialized) return;
            else if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var me)) copy.SetValue(me, i);
                f.SetValue(dst, copy);
            }
            else if (v is IList list && f.FieldType.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var me) ? me : e);
                f.SetValue(dst, copy);
            }
            else f.SetValue(dst, v);
        }
    }
}
