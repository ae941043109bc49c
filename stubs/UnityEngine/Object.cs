// Stand-in for UnityEngine.Object (Unity 4): name, Unity's "fake null" for destroyed objects, Instantiate
// (clones a whole hierarchy the way Unity's serializer does), Destroy at the end of the frame,
// DontDestroyOnLoad and FindObjectsOfType.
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
        string objName = "";
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !Engine.destroyQueue.Contains(obj)) Engine.destroyQueue.Add(obj);
        }

        // Unity keeps the root object across level loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is not null) go.keep = true;
        }

        // Active objects in the scene only, as Unity does.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            IEnumerable<GameObject> live = Engine.objects.Where(g => !g.prefab && !g.destroyed && g.activeInHierarchy).ToList();
            if (typeof(T) == typeof(GameObject)) return live.Cast<T>().ToArray();
            return live.SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, false, default, default); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }

        // ---- cloning: a new instance of every component; serialized fields copied, references into the
        // cloned hierarchy remapped to the clones, plain [Serializable] classes, arrays and lists copied by value.
        static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var order = new List<(Component src, Component clone)>();
            GameObject root = CloneTree(src, null, map, order);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = placed ? position : src.transform.position;
            root.transform.localRotation = placed ? rotation : src.transform.rotation;
            foreach (var (from, to) in order)
            {
                if (to is Behaviour b) b.isEnabled = ((Behaviour)from).isEnabled;
                CopyFields(from, to, map);
            }
            foreach (var p in order) Engine.Refresh(p.clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> order)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeFlag = src.activeSelf;
            Transform t = go.transform, st = src.transform;
            map[src] = go;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (parent is not null) { t.par = parent; parent.children.Add(t); }
            foreach (Component sc in src.components)
            {
                if (sc is Transform) continue;
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                go.Attach(c);
                map[sc] = c;
                order.Add((sc, c));
            }
            foreach (Transform child in st.children) CloneTree(child.gameObject, t, map, order);
            return go;
        }

        // Types of the stand-ins (engine components) keep all their state; game scripts only their
        // public fields, as Unity serializes them.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // In game script types only public fields are copied, unlike Unity, which also
                    // serializes private fields marked [SerializeField].
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(engineType || f.IsPublic) || !Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // A list or array of lists or arrays passes this test and is copied element by
            // element, unlike Unity, which does not serialize nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return !t.IsGenericType;
            return PlainSerializable(t);
        }
        static bool PlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the clone, unlike Unity, which gives a null field of a
            // plain [Serializable] class a new default instance when it serializes.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, map));
                return list;
            }
            if (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(Object).Assembly && !t.IsPrimitive && !t.IsEnum)
            {
                object box = v; // already a boxed copy
                CopyFields(v, box, map);
                return box;
            }
            if (!t.IsValueType && PlainSerializable(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
