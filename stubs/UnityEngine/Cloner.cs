// Part of the UnityEngine stand-in: what Instantiate copies, the way Unity's serializer does (public and
// [SerializeField] fields, lists, arrays and [Serializable] classes); references into the cloned tree are
// pointed at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object CopyAsset(Object original)
        {
            Object copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, true, new[] { source.transform.GetType() });
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(nc);
                nc.OnAdded();
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.isAsset = false;
            }
            copy.isAsset = false;
            CopyFields(source.transform, copy.transform, map, typeof(Component));
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            return copy;
        }

        internal static void CopyComponents(Dictionary<object, object> map)
        {
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map, typeof(Component));
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, Type stopAt)
        {
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform)) continue;
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType ? (f.Attributes & FieldAttributes.NotSerialized) != 0 : !Serialized(f)) continue;
                    object value;
                    if (TryCopy(f.GetValue(source), f.FieldType, map, engineType, out value)) f.SetValue(target, value);
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool TryCopy(object value, Type type, Dictionary<object, object> map, bool engineType, out object result)
        {
            result = value;
            // A null field stays null in the copy here, whereas Unity's serializer has no null for
            // custom classes and gives a null field of a [Serializable] class type a new instance
            // when it clones.
            if (value == null) return true;
            var obj = value as Object;
            if (obj != null) { object mapped; if (map.TryGetValue(obj, out mapped)) result = mapped; return true; }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return true;
            var ev = value as UnityEventBase;
            if (ev != null) { result = ev.CloneWith(o => { object m; return o != null && map.TryGetValue(o, out m) ? m : o; }); return true; }
            if (vt.IsArray)
            {
                var src = (Array)value;
                Array arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e;
                    TryCopy(src.GetValue(i), vt.GetElementType(), map, engineType, out e);
                    arr.SetValue(e, i);
                }
                result = arr;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object e;
                    TryCopy(item, vt.GetGenericArguments()[0], map, engineType, out e);
                    list.Add(e);
                }
                result = list;
                return true;
            }
            // The value is copied as its own runtime type and the type argument is never
            // consulted; Unity's serializer, without SerializeReference, writes a custom class
            // field as its declared type, so a derived instance loses its extra fields there.
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt) && !(value is IDictionary))
            {
                if (vt.IsValueType && vt.Assembly == engine) return true;
                object copy = vt.IsValueType ? RuntimeHelpers.GetObjectValue(value)
                    : vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt);
                CopyFields(value, copy, map, typeof(object));
                result = copy;
                return true;
            }
            return engineType;
        }
    }
}
