// Stand-in for the Unity engine (plain .NET, nothing is drawn): the scene, its life cycle, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class StandInScene
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static string s_PendingLevel;

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        // Everything goes, with no message; references to old objects test null afterwards.
        internal static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_ObjDestroyed = true;
                foreach (Component c in go.m_Components)
                    c.m_ObjDestroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_PendingLevel = null;
            StandInScheduler.Clear();
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
                s_Behaviours.Add(mb);
            c.OnAdded();
            if (c.m_OwnerObject.activeInHierarchy)
                Awake(c);
        }

        private static void Awake(Component c)
        {
            c.m_CompAwoken = true;
            if (c is MonoBehaviour mb)
            {
                StandInMessages.Call(mb, "Awake");
                if (Runs(mb))
                    StandInMessages.Call(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
                Activate(go);
            else if (wasActive && !now)
                Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (c.m_ObjDestroyed)
                    continue;
                if (!c.m_CompAwoken)
                    Awake(c);
                else if (c is MonoBehaviour mb && mb.m_BehEnabled)
                    StandInMessages.Call(mb, "OnEnable");
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        // Unity stops the coroutines of a deactivated object; its Invokes go on.
        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_ObjDestroyed && mb.m_CompAwoken)
                {
                    if (mb.m_BehEnabled)
                        StandInMessages.Call(mb, "OnDisable");
                    StandInScheduler.Stop(mb, co => true);
                }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf)
                    Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && Live(mb))
                StandInMessages.Call(mb, mb.m_BehEnabled ? "OnEnable" : "OnDisable");
        }

        // Awoken, not destroyed and in the active scene; Runs: enabled too.
        private static bool Live(MonoBehaviour mb) { return mb.m_CompAwoken && !mb.m_ObjDestroyed && mb.m_OwnerObject.activeInHierarchy; }
        private static bool Runs(MonoBehaviour mb) { return Live(mb) && mb.m_BehEnabled; }

        internal static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                MonoBehaviour[] waiting = s_Behaviours.FindAll(mb => !mb.m_BehStarted && Runs(mb)).ToArray();
                if (waiting.Length == 0)
                    return;
                foreach (MonoBehaviour mb in waiting)
                    if (!mb.m_BehStarted && Runs(mb))
                    {
                        mb.m_BehStarted = true;
                        StandInMessages.Call(mb, "Start");
                    }
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_BehStarted && Runs(mb))
                    StandInMessages.Call(mb, message);
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (Live(mb))
                    StandInMessages.Call(mb, message);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                else
                    foreach (Component c in go.m_Components.ToArray())
                        if (!c.m_ObjDestroyed && type.IsInstanceOfType(c))
                            yield return c;
            }
        }

        // "name", "parent/child" or "/root/child".
        internal static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject go in s_Objects)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parent;
                    if ((object)t == null || t.gameObject.name != parts[i])
                        break;
                }
                if (i < 0 && (!rooted || (object)t.parent == null))
                    return go;
            }
            return null;
        }

        internal static void Destroy(Object obj)
        {
            if (Object.IsAlive(obj) && !s_PendingDestroy.Contains(obj))
                s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
                return;
            if (obj is GameObject go)
                DestroyObjects(new[] { go });
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c)
            {
                // Unlike Unity, nothing here stops removing a component that another component on
                // the object requires through RequireComponent.
                bool wasActive = c.m_OwnerObject.activeInHierarchy;
                SendDestroyMessages(c, wasActive, "OnDisable");
                SendDestroyMessages(c, wasActive, "OnDestroy");
                MarkDestroyed(c);
                c.m_OwnerObject.m_Components.Remove(c);
            }
            else
                obj.m_ObjDestroyed = true;
        }

        // Two passes: every object of the trees gets OnDisable, then OnDestroy, while all of them are still alive and
        // found (a manager saving the scene in its OnDestroy sees everything); only then are they marked destroyed.
        private static void DestroyObjects(IEnumerable<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots)
                Collect(root, all);
            var wasActive = all.ConvertAll(go => go.activeInHierarchy);
            foreach (string message in new[] { "OnDisable", "OnDestroy" })
                for (int i = 0; i < all.Count; i++)
                    foreach (Component c in all[i].m_Components.ToArray())
                        SendDestroyMessages(c, wasActive[i], message);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components)
                    MarkDestroyed(c);
                go.m_ObjDestroyed = true;
                s_Objects.Remove(go);
            }
            foreach (GameObject root in roots)
                root.transform.parent?.m_Children.Remove(root.transform);
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            if (go.m_ObjDestroyed || all.Contains(go))
                return;
            all.Add(go);
            foreach (Transform child in go.transform.m_Children)
                Collect(child.gameObject, all);
        }

        private static void SendDestroyMessages(Component c, bool wasActive, string message)
        {
            if (c is MonoBehaviour mb && !mb.m_ObjDestroyed && mb.m_CompAwoken && (message == "OnDestroy" || wasActive && mb.m_BehEnabled))
                StandInMessages.Call(mb, message);
        }

        private static void MarkDestroyed(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StandInScheduler.Stop(mb, co => true);
                StandInScheduler.CancelInvokes(mb, null);
                s_Behaviours.Remove(mb);
            }
            c.m_ObjDestroyed = true;
        }

        // End of frame: pending destroys, then a level change asked by Application.LoadLevel.
        internal static void EndOfFrame()
        {
            FlushDestroys();
            if (s_PendingLevel != null)
            {
                string level = s_PendingLevel;
                s_PendingLevel = null;
                Unload();
                Application.s_LoadedLevelName = level;
            }
        }

        internal static void FlushDestroys()
        {
            for (int round = 0; round < 100 && s_PendingDestroy.Count > 0; round++)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
        }

        internal static void Unload()
        {
            DestroyObjects(s_Objects.FindAll(go => !go.m_IsPrefab && (object)go.transform.parent == null));
            FlushDestroys();
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_OwnerObject;
            if ((object)source == null)
                return original.CloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CloneTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            copy.transform.rotation = rotation ?? source.transform.rotation;
            copy.transform.position = position ?? source.transform.position;
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, p.Key.GetType(), typeof(Component), map, 0);
                if (p.Value is MonoBehaviour mb)
                    s_Behaviours.Add(mb);
            }
            if (copy.activeInHierarchy)
                Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_ObjDestroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_OwnerObject = dst;
                dst.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.AttachTo(dst.transform);
            }
            return dst;
        }

        // Fields are copied as Unity copies serialized data: references into the copied hierarchy point at the copies,
        // arrays and lists are new (elements remapped), [Serializable] plain classes are copied deep, delegates and
        // other containers keep what the copy's constructor made (or share the original's when that is null).
        private static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<object, object> map, int depth)
        {
            // Every instance field below Component is copied, private and readonly ones included,
            // unless it is NonSerialized. Unity copies only the fields it serializes (public or
            // marked SerializeField) and leaves the rest as the constructor made them.
            for (Type t = type; t != null && t != stop; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), f.GetValue(dst), map, depth));
                }
        }

        private static object CloneValue(object v, object fresh, Dictionary<object, object> map, int depth)
        {
            // A null field stays null, whereas Unity's serializer would fill a field of a
            // [Serializable] class with a new instance.
            if (v == null)
                return null;
            object mapped;
            if (v is Object)
                return map.TryGetValue(v, out mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsValueType || v is string)
                return v;
            if (v is Delegate)
                return fresh;
            if (map.TryGetValue(v, out mapped))
                return mapped;
            if (v is Array a)
            {
                // Unity does not serialize multidimensional arrays, but here they are cloned
                // shallowly into the copy.
                if (a.Rank != 1)
                    return a.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CloneValue(a.GetValue(i), null, map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object e in (IList)v)
                    copy.Add(CloneValue(e, null, map, depth + 1));
                return copy;
            }
            if (depth < 8 && t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = copy;
                CopyFields(v, copy, t, null, map, depth + 1);
                return copy;
            }
            return fresh ?? v;
        }
    }
}
