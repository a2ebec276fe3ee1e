// Stand-in for the Unity engine's object model: Object, GameObject, Component (written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.destroyed;
            var bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            var copy = CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            if (parent) copy.transform.SetParent(parent, false);
            CopyAllFields(map);
            Engine.Awaken(copy);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Instantiate(original, parent);
            var t = (copy as GameObject ?? (copy as Component).gameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }

            foreach (var child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyAllFields(Dictionary<object, object> map)
        {
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
        }

        // Serialized fields as the engine picks them: public or [SerializeField], not [NonSerialized],
        // readonly or delegates.
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly &&
                        !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string) return value;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }

            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CloneValue(item, map));
                return copy;
            }

            // A field holding a class not marked [Serializable] ends up sharing the original's
            // instance here, whereas Unity's serialized copy leaves such a field at the clone's
            // own initial value.
            if (!type.IsValueType && !type.IsSerializable) return value;
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Awaken(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Unlike Unity, no types named by [RequireComponent] are added along with the new
        /// component.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Rigidbody) && GetComponent<Rigidbody>()) return null; // one body an object, as in the engine
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            Engine.Awaken(this);
            return component;
        }

        /// <summary>
        /// A plain string comparison, so an undefined tag simply gives false here; Unity logs an
        /// error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string value) => tag == value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) found.AddRange(components.OfType<T>());
            foreach (var child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        /// <summary>
        /// Walks every ancestor whatever its active state, while Unity's GetComponentInParent by
        /// default skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }

            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }
}
