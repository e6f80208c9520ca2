// Stand-in of the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with prefabs, cloning, destruction at the end of the frame and the
// scene look-ups the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private readonly int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() { return id; }

        /// <summary>Clones a game object's whole hierarchy into the scene.</summary>
        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here, and passing a component throws
            // InvalidCastException, whereas Unity clones the component's game object and returns
            // the matching component.
            return ((GameObject)original).Clone();
        }

        /// <summary>Removes the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            // Like DestroyImmediate, this accepts only game objects and throws for anything else,
            // while Unity can also destroy a single component.
            Engine.destroyQueue.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            ((GameObject)obj).Remove();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other && this == other; }
        public override int GetHashCode() { return id; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool prefab;
        private bool activeSelf = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            prefab = Engine.MakingPrefabs;
            AddComponent<Transform>();
            if (!prefab) Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            // Only activation is reported: turning an object off sends no OnDisable, unlike Unity.
            if (!was && activeInHierarchy) SendEnable();
        }

        private void SendEnable()
        {
            foreach (var b in GetComponentsInChildren<Behaviour>()) b.SendEnable();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            (c as Behaviour)?.SendEnable();
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>This object's and its descendants' components, active objects only, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy) return new T[0];
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            // This matches the plain name only, while Unity also reads a name containing '/' as a
            // path through the hierarchy.
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag just gives an empty array, unlike Unity, which throws for a tag that
            // is not defined.
            return Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }

        internal GameObject Clone()
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            GameObject copy = CloneInto(null, map, made);
            copy.name = name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
                CopyFields(pair.Key, pair.Value, map);
            foreach (var b in made.SelectMany(o => o.components.OfType<Behaviour>())) b.SendEnable();
            return copy;
        }

        private GameObject CloneInto(Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            made.Add(copy);
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.SetParentLocal(parent);
            foreach (var c in components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children) child.gameObject.CloneInto(copy.transform, map, made);
            return copy;
        }

        /// <summary>Copies the public fields; references into the cloned hierarchy point at the copies.</summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                // Only public fields are copied, while Unity's clone also copies private fields
                // marked [SerializeField].
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    f.SetValue(to, v);
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
        }

        /// <summary>Takes this object and its descendants out of the scene for good.</summary>
        internal void Remove()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.Remove();
            transform.SetParentLocal(null);
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                bool was = enabledField;
                enabledField = value;
                // Disabling sends no OnDisable here, whereas Unity calls it.
                if (!was) SendEnable();
            }
        }

        /// <summary>OnEnable, for an enabled behaviour of an active scene object.</summary>
        internal void SendEnable()
        {
            if (enabledField && !gameObject.prefab && gameObject.activeInHierarchy) Engine.Send(this, "OnEnable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        private Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting it keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get { return parentField; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                SetParentLocal(value);
                position = p;
                rotation = r;
                localScale = value == null ? s : Divide(s, value.lossyScale);
            }
        }

        internal void SetParentLocal(Transform value)
        {
            if (parentField != null) parentField.children.Remove(this);
            parentField = value;
            if (value != null) value.children.Add(this);
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
            set { localPosition = parent == null ? value : Divide(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }
}
