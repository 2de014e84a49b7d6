// Stand-in for the Unity engine (Object.Instantiate: copies a hierarchy with its components and serialized field values): not Unity.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // Every instance field that is not static, readonly or NonSerialized is copied
                // here, private fields without SerializeField included, even for user types; Unity
                // copies only the serialized fields.
                CopyFields(original, copy, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            PlayerLoop.s_building++;
            int savedAsset = Object.assetMode;
            Object.assetMode = 0;
            try
            {
                clone = CloneTree(srcGo, map);
                foreach (var kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
                clone.name = srcGo.name + "(Clone)";
                Transform t = clone.transform;
                if (place != null) { t.SetParentRaw(parent); t.position = place.Item1; t.rotation = place.Item2; }
                else if (parent != null)
                {
                    if (worldSpace) { Vector3 p = t.localPosition; Quaternion r = t.localRotation; t.SetParentRaw(parent); t.position = p; t.rotation = r; }
                    else t.SetParentRaw(parent);
                }
            }
            finally { PlayerLoop.s_building--; Object.assetMode = savedAsset; }
            if (PlayerLoop.s_building == 0) PlayerLoop.SyncTree(clone.transform);
            return original is Component oc ? (Object)map[oc] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.layer = src.layer; go.tag = src.tag;
            if (!src.activeSelf) go.SetActive(false);
            foreach (Component c in src.m_components)
            {
                Component n = c is Transform && !(c is RectTransform) ? go.transform : go.AddComponent(c.GetType(), false);
                map[c] = n;
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
            }
            Transform st = src.transform, nt = go.transform;
            foreach (PropertyInfo p in new[] { "localPosition", "localRotation", "localScale" }.Select(typeof(Transform).GetProperty))
                p.SetValue(nt, p.GetValue(st));
            if (st is RectTransform sr && nt is RectTransform nr)
            { nr.anchorMin = sr.anchorMin; nr.anchorMax = sr.anchorMax; nr.pivot = sr.pivot; nr.sizeDelta = sr.sizeDelta; }
            foreach (Transform child in st.m_children) CloneTree(child.gameObject, map).transform.SetParentRaw(nt);
            return go;
        }

        static bool Serialized(FieldInfo f, bool all)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (all) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
        /// <summary>Copies the serialized fields (every field for engine types, delegates excepted), remapping references into the clone.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engine)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                if (!Serialized(f, engine) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (!engine && !SerializableType(f.FieldType)) continue;
                f.SetValue(dst, Copy(f.GetValue(src), f.GetValue(dst), map, engine));
            }
        }
        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsSerializable && !t.IsGenericType && !t.IsAbstract && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t);
        }
        static object Copy(object v, object existing, Dictionary<object, object> map, bool engine)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v is Delegate) return existing;
            Type t = v.GetType();
            if (v is Array a)
            {
                Type et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et)) return existing ?? Array.CreateInstance(et, 0);
                Array n = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), null, map, engine), i);
                return n;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return existing ?? Activator.CreateInstance(t);
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in l) n.Add(Copy(e, null, map, engine));
                return n;
            }
            if (t.IsValueType) return v;
            // A reference-type value reached twice within one clone gives back the same copy here,
            // so shared references stay shared; Unity's plain serialization (without
            // SerializeReference) gives each field its own copy.
            if (map.TryGetValue(v, out object done)) return done;
            if (!engine && !t.IsSerializable) return existing;
            object copy = existing != null && existing.GetType() == t ? existing : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = copy;
            CopyFields(v, copy, map, engine);
            return copy;
        }
    }
}
