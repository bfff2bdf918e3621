// Stand-in for the Unity engine's player loop: the objects alive in the scene, the messages sent to scripts
// (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), destruction, instantiation and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Behaviour> s_PendingAwake = new List<Behaviour>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static int s_Building;
        internal static int s_AssetMode;

        internal static void Register(GameObject go)
        {
            if (s_AssetMode > 0)
            {
                go.m_IsAsset = true;
            }
            else
            {
                s_Objects.Add(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            if (c is Transform t)
            {
                Transform old = go.transform;
                go.transform = t;
                if (old != null)
                {
                    t.m_LocalPosition = old.m_LocalPosition;
                    t.m_LocalRotation = old.m_LocalRotation;
                    t.m_LocalScale = old.m_LocalScale;
                    t.m_Parent = old.m_Parent;
                    t.m_Children = old.m_Children;
                    foreach (Transform child in t.m_Children)
                    {
                        child.m_Parent = t;
                    }
                    if (t.m_Parent != null)
                    {
                        t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
                    }
                    go.m_Components.Remove(old);
                    old.m_Destroyed = true;
                }
                go.m_Components.Insert(0, t);
                return t;
            }
            go.m_Components.Add(c);
            if (c is Behaviour b && !go.m_IsAsset)
            {
                if (s_Building > 0)
                {
                    s_PendingAwake.Add(b);
                }
                else if (go.activeInHierarchy)
                {
                    Awaken(b);
                }
            }
            return c;
        }

        internal static void EndBuild()
        {
            if (s_Building > 0)
            {
                return;
            }
            List<Behaviour> pending = new List<Behaviour>(s_PendingAwake);
            s_PendingAwake.Clear();
            foreach (Behaviour b in pending)
            {
                if (!b.m_Destroyed && b.gameObject.activeInHierarchy)
                {
                    Awaken(b);
                }
            }
        }

        static void Awaken(Behaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.m_EnableSent && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_EnableSent = true;
                Send(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.m_EnableSent)
            {
                b.m_EnableSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || b.m_GameObject.m_IsAsset || !b.m_Awoken)
            {
                return;
            }
            if (b.enabled)
            {
                Awaken(b);
            }
            else
            {
                Disable(b);
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.m_IsAsset || s_Building > 0)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now == was)
            {
                return;
            }
            foreach (Behaviour b in Behaviours(go.transform, true))
            {
                if (b.m_Destroyed || b.gameObject.activeInHierarchy != now)
                {
                    continue;
                }
                if (now)
                {
                    Awaken(b);
                }
                else
                {
                    Disable(b);
                    if (b is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
            }
        }

        static List<Behaviour> Behaviours(Transform root, bool includeInactive)
        {
            return new List<Behaviour>(root.gameObject.GetComponentsInChildren<Behaviour>(includeInactive));
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go.transform);
                if (go.transform.m_Parent != null)
                {
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else if (obj is Transform tr)
            {
                // Unity refuses to destroy a Transform component and logs an error; here
                // destroying a Transform destroys its whole GameObject.
                DestroyNow(tr.gameObject);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(Transform t)
        {
            foreach (Transform child in new List<Transform>(t.m_Children))
            {
                DestroyTree(child);
            }
            foreach (Component c in new List<Component>(t.gameObject.m_Components))
            {
                DestroyComponent(c);
            }
            t.gameObject.m_Destroyed = true;
            s_Objects.Remove(t.gameObject);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Disable(b);
                if (b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (b.m_Awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
            {
                // Unity's DontDestroyOnLoad works only on root objects and warns for a child; here
                // a child marks its root, which then survives scene unloads.
                go.transform.root.gameObject.m_DontDestroy = true;
            }
        }

        internal static List<T> FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    found.Add(g);
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is T item && !c.m_Destroyed)
                    {
                        found.Add(item);
                    }
                }
            }
            return found;
        }

        // Calls a script's message the way Unity does: the most derived declaration of that name, of any visibility.
        internal static object Send(Behaviour b, string message, object arg = null, bool withArg = false)
        {
            MethodInfo method = FindMethod(b.GetType(), message, withArg ? arg : null, withArg);
            if (method == null)
            {
                return null;
            }
            try
            {
                ParameterInfo[] ps = method.GetParameters();
                object result = method.Invoke(b, ps.Length == 0 ? null : new object[] { arg });
                if (result is IEnumerator routine && b is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, object arg, bool withArg)
        {
            string key = type.FullName + "." + name + (withArg ? "/" + (arg == null ? "null" : arg.GetType().FullName) : string.Empty);
            if (s_Methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    bool fits = ps.Length == 0 || (withArg && ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg)));
                    if (fits)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>
        /// Unity's SendMessage by default requires a receiver and logs an error when no script has
        /// the method; this stub sends silently.
        /// </summary>
        internal static void SendMessage(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    Send(mb, name, value, true);
                }
            }
        }

        /// <summary>
        /// Unity's frame also sends FixedUpdate and, after every Update, LateUpdate; this stub
        /// sends only Start and Update, so LateUpdate and FixedUpdate methods are never called.
        /// </summary>
        internal static void Frame()
        {
            List<Behaviour> all = new List<Behaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            all.Add(b);
                        }
                    }
                }
            }
            foreach (Behaviour b in all)
            {
                if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
            foreach (Behaviour b in all)
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
        }

        internal static void ProcessDestroys()
        {
            foreach (KeyValuePair<Object, float> pair in s_PendingDestroy.ToArray())
            {
                if (pair.Value <= Time.time + 1e-4f)
                {
                    s_PendingDestroy.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
        }

        internal static void UnloadScene(bool everything)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go && go.transform.m_Parent == null && (everything || !go.m_DontDestroy))
                {
                    DestroyNow(go);
                }
            }
            s_PendingDestroy.RemoveAll(p => !p.Key);
            s_PendingAwake.Clear();
        }

        internal static void Clear()
        {
            UnloadScene(true);
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_Building = 0;
            s_AssetMode = 0;
        }

        // A deep copy of the original's tree; references inside the tree point at the copies, as Unity's Instantiate does.
        internal static T Instantiate<T>(T original) where T : Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // Unity's Instantiate also copies other objects, such as a material or a
            // ScriptableObject; this stub hands back the original itself, so changes to the result
            // change the original.
            if (!(original is GameObject) && !(original is Component))
            {
                return original;
            }
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            Dictionary<object, object> map = new Dictionary<object, object>();
            s_Building++;
            GameObject copy;
            try
            {
                copy = CopyTree(source.transform, null, map);
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component from)
                    {
                        CopyFields(from, pair.Value, map);
                    }
                }
                copy.name = source.name + "(Clone)";
                copy.transform.m_LocalPosition = source.transform.position;
                copy.transform.m_LocalRotation = source.transform.rotation;
                copy.transform.m_LocalScale = source.transform.m_LocalScale;
            }
            finally
            {
                s_Building--;
            }
            EndBuild();
            return (T)map[original];
        }

        static GameObject CopyTree(Transform from, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(from.name, from is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_ActiveSelf = from.gameObject.m_ActiveSelf;
            go.layer = from.gameObject.layer;
            go.tag = from.gameObject.tag;
            map[from.gameObject] = go;
            map[from] = go.transform;
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            foreach (Component c in from.gameObject.m_Components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AddComponent(c.GetType());
                }
            }
            foreach (Transform child in from.m_Children)
            {
                CopyTree(child, go.transform, map);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            bool engineType = from is Object;
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineAssembly = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity copies only public fields and fields marked SerializeField, in scripts
                    // and in their serializable classes alike; here every field of a plain class
                    // and every field declared in the engine's own types is copied too.
                    bool serialized = f.IsPublic || engineAssembly || f.IsDefined(typeof(SerializeField), false) || !engineType;
                    if (!serialized || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            if (value is Events.UnityEventBase e)
            {
                return e.CloneMapped(target => map.TryGetValue(target, out object mt) ? mt : target);
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(MapValue(item, map));
                }
                return copy;
            }
            if (value.GetType().IsClass && value.GetType().IsSerializable)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                CopyFields(value, copy, map);
                return copy;
            }
            // Unity leaves a field whose class it cannot serialize at the clone's own initial
            // value; here the clone shares the original's object.
            return value;
        }
    }
}
