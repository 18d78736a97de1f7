// Stand-in for UnityEngine.Object: the root of engine objects, with Unity's "destroyed equals null"
// comparison, Instantiate (hierarchy clone with field copy and reference re-pointing) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static implicit operator bool(Object o) => !IsNull(o);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Uses the short type name, so a GameObject named Cube prints as "Cube (GameObject)",
        /// whereas Unity prints the full type name, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        internal virtual void DestroyNow() => destroyed = true;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroys.Add((obj, Time.exactTime + t));
        }

        /// <summary>This engine runs one scene and never unloads it, so every object already outlives the load.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            foreach (var go in Engine.objects.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled))
                        yield return c;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, position, rotation);

        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            // Only GameObjects and Components can be cloned here, because any other Object fails
            // this cast, whereas Unity's Instantiate also clones assets such as ScriptableObjects.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c)
                    CopyFields(c, (Component)pair.Value, map);
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            root.transform.localScale = source.transform.localScale;
            if (!Engine.loading && root.activeSelf)
                root.Activate();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false, source.transform is RectTransform);
            map[source] = go;
            map[source.transform] = go.transform;
            go.layer = source.layer;
            go.tag = source.tag;
            go.SetActiveSilently(source.activeSelf);
            foreach (var c in source.components)
                if (!(c is Transform))
                    map[c] = go.AddComponentSilently(c.GetType());
            if (parent != null)
                go.transform.Attach(parent);
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        /// <summary>
        /// Copies what Unity serializes: every field of the engine's own components, and the public or
        /// [SerializeField] fields of game components. References into the cloned hierarchy are re-pointed;
        /// arrays and lists are copied; other references keep the clone's own initial value.
        /// </summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != engineAssembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (TryCopy(f.GetValue(source), f.FieldType, map, out var value))
                        f.SetValue(target, value);
                }
            }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            if (value == null) return !typeof(Delegate).IsAssignableFrom(type);
            if (value is Object o)
            {
                result = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            var vt = value.GetType();
            if (vt.IsValueType || value is string) return true;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(vt.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!TryCopy(array.GetValue(i), vt.GetElementType(), map, out var e)) return false;
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value)
                {
                    if (!TryCopy(item, vt.GetGenericArguments()[0], map, out var e)) return false;
                    list.Add(e);
                }
                result = list;
                return true;
            }
            // Unity's Instantiate deep-copies fields whose class is marked [Serializable]. Here
            // such a reference returns false, so the field keeps the clone's initial value. An
            // array or list holding such items is also left uncopied as a whole.
            return false;
        }
    }
}
