// Stand-in for Unity's Object.Instantiate: clones a game object with its children and components and copies their
// field values the way Unity's serializer would (public and [SerializeField] fields of the game's classes, every field of the
// stand-ins' own classes); references to objects inside the cloned hierarchy point at their clones.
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
        sealed class RefEq : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }

        static readonly object Skip = new object();
        static readonly string[] s_StandInNamespaces = { "UnityEngine", "TMPro", "DG.", "BehaviorDesigner", "Unity." };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(new RefEq());
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Created();
                return copy;
            }

            GameObject root;
            FrameLoop.s_Hold++;
            int assets = FrameLoop.s_CreatingAssets;
            FrameLoop.s_CreatingAssets = 0;
            try
            {
                var pairs = new List<(Component src, Component dst)>();
                root = CloneTree(srcGo, map, pairs);
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
                root.name = srcGo.name + "(Clone)";
                var t = root.transform;
                if (position.HasValue)
                {
                    if (parent != null) t.SetParentRaw(parent);
                    t.position = position.Value;
                    t.rotation = rotation ?? Quaternion.identity;
                }
                else if (parent != null)
                {
                    t.SetParentRaw(parent);
                    if (worldSpace) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                }
            }
            finally
            {
                FrameLoop.s_CreatingAssets = assets;
                FrameLoop.s_Hold--;
            }
            if (FrameLoop.s_Hold == 0) FrameLoop.Build(() => { });
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            go.isStatic = src.isStatic;
            if (!src.activeSelf) go.SetActive(false);
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = GameObject.NewComponent(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                if (c is Behaviour b && !b.enabled) ((Behaviour)copy).SetEnabledRaw(false);
                FrameLoop.ComponentAdded(copy);
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static bool IsStandIn(Type t)
        {
            var ns = t.Namespace ?? "";
            foreach (var p in s_StandInNamespaces) if (ns.StartsWith(p, StringComparison.Ordinal)) return true;
            return false;
        }

        static bool StopAt(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); !StopAt(t); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool serialized = (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
                    if (!serialized && !standIn) continue;
                    var v = CloneValue(f.GetValue(src), f.FieldType, map, depth, standIn || f.IsDefined(typeof(SerializeReference), false));
                    if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
                }
            }
        }

        static object CloneValue(object v, Type fieldType, Dictionary<Object, Object> map, int depth, bool lenient)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || t.IsValueType) return v;
            if (v is Delegate) return Skip;
            if (depth > 10) return Skip;
            if (v is UnityEventBase ue) return ue.CloneForInstantiate();
            if (v is Array arr)
            {
                var et = t.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    var e = CloneValue(arr.GetValue(i), et, map, depth + 1, lenient);
                    copy.SetValue(ReferenceEquals(e, Skip) ? null : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    var e = CloneValue(item, et, map, depth + 1, lenient);
                    list.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return list;
            }
            if ((t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && !(v is IDictionary)) return lenient ? v : Skip;
            if (v is IDictionary dict)
            {
                if (!lenient) return Skip;
                try
                {
                    var d = (IDictionary)Activator.CreateInstance(t);
                    foreach (DictionaryEntry kv in dict) d[kv.Key] = kv.Value is Object o && map.TryGetValue(o, out var m) ? m : kv.Value;
                    return d;
                }
                catch { return v; }
            }
            if (t.IsSerializable && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return lenient ? v : Skip;
        }
    }
}
