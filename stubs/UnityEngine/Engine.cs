// Stand-in for Unity's player loop and scene loading (Unity's engine is not available here).
// The host builds the scene in code, calls Engine.LoadScene() and then Engine.Step() once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int wait, frameYielded;
        internal long stamp;
        internal double until;
        internal Coroutine waitingOn;
        internal List<Coroutine> waiters;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Engine
    {
        const int NextFrame = 1, Seconds = 2, FixedStep = 3, EndOfFrame = 4, OtherCoroutine = 5;
        const BindingFlags AllMethods = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, bool> plainStructs = new Dictionary<Type, bool>();
        static bool loaded;
        static int frame;
        static long stamp;

        // Wakes every active object made so far, as loading a scene does: Awake and OnEnable, then every Start.
        public static void LoadScene()
        {
            loaded = true;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && InScene(go) && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed)
                            Wake(c);
            RunStarts();
            FlushDestroys();
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
                Step();
        }

        // One frame of 0.02 s: fixed steps with physics, Update, coroutines, LateUpdate, end of frame, destroys.
        public static void Step()
        {
            if (!loaded)
                LoadScene();
            frame++;
            FlushDestroys();
            // Unity takes each frame's delta from the real clock and limits fixed-step catch-up
            // with Time.maximumDeltaTime. Here every frame adds the same Time.frameLength scaled
            // by timeScale, and the fixed-step loop below has no cap, so repeated runs advance
            // time identically.
            Time.scaledTime += Time.frameLength * Time.timeScale;
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.scaledTime + 1e-6)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    try
                    {
                        Physics.Simulate(Time.fixedDeltaTime);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    ResumeCoroutines(FixedStep);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(NextFrame);
            Broadcast("LateUpdate");
            ResumeCoroutines(EndOfFrame);
            FlushDestroys();
            coroutines.RemoveAll(co => co.done);
        }

        // Destroys every object (with OnDisable/OnDestroy) and sets time back to zero.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.m_Transform.m_Parent is null)
                    DestroyNow(go);
            objects.Clear();
            startQueue.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            loaded = false;
            frame = 0;
            Time.scaledTime = Time.fixedTime = 0;
            Time.inFixedStep = false;
            Time.timeScale = 1f;
        }

        // Takes a hierarchy out of the scene as a prefab asset: never woken, never found, only instantiated.
        // Call it before LoadScene, or while the prefab's root is inactive.
        public static GameObject MakePrefab(GameObject root)
        {
            root.asset = true;
            return root;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        static bool InScene(GameObject go) => !go.destroyed && !go.m_Transform.root.m_GameObject.asset;

        // Callers only read while enumerating, so no copy is needed.
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects)
                if (InScene(go))
                    yield return go;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        static void Wake(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Invoke(c, "Awake");
            }
            if (!c.destroyed && !c.enableCalled && IsEnabled(c) && c.m_GameObject.activeInHierarchy)
            {
                c.enableCalled = true;
                Invoke(c, "OnEnable");
                if (!c.started)
                    startQueue.Add(c);
            }
        }

        static void Disable(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Invoke(c, "OnDisable");
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.destroyed)
                throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (typeof(Transform).IsAssignableFrom(type))
                return ReplaceTransform(go, type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(rc.m_Type0) is null)
                    AddComponent(go, rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.components.Add(c);
            if (loaded && InScene(go) && go.activeInHierarchy)
                Wake(c);
            return c;
        }

        // Unity swaps the Transform for a RectTransform when one is added.
        static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            if (old.GetType() == type)
                return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = go;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.m_Parent = old.m_Parent;
            if (!(t.m_Parent is null))
                t.m_Parent.children[t.m_Parent.children.IndexOf(old)] = t;
            foreach (Transform child in old.children)
            {
                child.m_Parent = t;
                t.children.Add(child);
            }
            go.components[go.components.IndexOf(old)] = t;
            go.m_Transform = t;
            old.destroyed = true;
            return t;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || !b.awoken || !loaded || !InScene(b.m_GameObject) || !b.m_GameObject.activeInHierarchy)
                return;
            if (b.m_Enabled)
                Wake(b);
            else
                Disable(b);
        }

        internal static void HierarchyActivityChanged(GameObject go, bool before)
        {
            if (!loaded || go.destroyed || !InScene(go) || go.activeInHierarchy == before)
                return;
            if (before)
                DeactivateTree(go);
            else
                ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed)
                    Wake(c);
            foreach (Transform child in go.m_Transform.children.ToArray())
                ActivateTree(child.m_GameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, null);
            }
            foreach (Transform child in go.m_Transform.children.ToArray())
                DeactivateTree(child.m_GameObject);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Component[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component c in batch)
                {
                    if (c.started || c.destroyed || !c.enableCalled)
                        continue;
                    c.started = true;
                    if (Invoke(c, "Start") is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed && mb.m_GameObject.activeInHierarchy)
                        StartCoroutine(mb, routine);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || !InScene(go))
                    continue;
                foreach (Component c in go.components.ToArray())
                    if (c.started && c.enableCalled && !c.destroyed)
                        Invoke(c, message);
            }
        }

        // Finds a message by name on the most derived class that has it, private ones included.
        static MethodInfo Method(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(AllMethods))
                    if (m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
            methods[(type, name, parameters)] = found;
            return found;
        }

        static object Invoke(Object target, string name)
        {
            MethodInfo m = Method(target.GetType(), name, 0);
            return m == null ? null : Call(m, target, null);
        }

        static object Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Calls the named method with the value if it takes one, else without; false when it has none.
        internal static bool Send(Object target, string name, object value)
        {
            Type type = target.GetType();
            MethodInfo one = Method(type, name, 1), none = Method(type, name, 0);
            Type parameter = one?.GetParameters()[0].ParameterType;
            bool fits = one != null && (value == null ? !parameter.IsValueType : parameter.IsInstanceOfType(value));
            if (fits && (value != null || none == null))
                Call(one, target, new[] { value });
            else if (none != null)
                Call(none, target, null);
            else
                return false;
            return true;
        }

        internal static void QueueDestroy(Object obj) => destroyQueue.Add(obj);

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                DeactivateTree(go);
                SendDestroy(go);
                Transform t = go.m_Transform;
                t.m_Parent?.children.Remove(t);
                t.m_Parent = null;
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, null);
                if (c.awoken)
                    Invoke(c, "OnDestroy");
                c.m_GameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
                obj.destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awoken && !c.destroyed)
                    Invoke(c, "OnDestroy");
            foreach (Transform child in go.m_Transform.children.ToArray())
                SendDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, null);
            }
            foreach (Transform child in go.m_Transform.children)
                MarkDestroyed(child.m_GameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Stops the owner's given coroutine, or all of them for null.
        internal static void StopCoroutines(MonoBehaviour owner, Coroutine which)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && (which == null || which == co))
                    co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                co.wait = 0;
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object current = co.routine.Current;
                if (current is IEnumerator nested)
                    current = StartCoroutine(co.owner, nested);
                if (current is Coroutine other)
                {
                    if (other.done)
                        continue;
                    co.wait = OtherCoroutine;
                    co.waitingOn = other;
                    (other.waiters ??= new List<Coroutine>()).Add(co);
                    return;
                }
                if (current is WaitForSeconds w)
                {
                    co.wait = Seconds;
                    co.until = Time.scaledTime + w.seconds;
                }
                else
                    co.wait = current is WaitForFixedUpdate ? FixedStep : current is WaitForEndOfFrame ? EndOfFrame : NextFrame;
                co.frameYielded = frame;
                co.stamp = ++stamp;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            if (co.waiters == null)
                return;
            foreach (Coroutine w in co.waiters.ToArray())
                if (!w.done && w.waitingOn == co)
                {
                    w.waitingOn = null;
                    Advance(w);
                }
        }

        static void ResumeCoroutines(int kind)
        {
            long passStart = stamp;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.stamp > passStart)
                    continue;
                bool due = kind == NextFrame
                    ? co.frameYielded < frame && (co.wait == NextFrame || co.wait == Seconds && Time.scaledTime >= co.until - 1e-6)
                    : co.wait == kind;
                if (due)
                    Advance(co);
            }
        }

        // Instantiate: clones the hierarchy, copies every field with references inside it remapped, then wakes it.
        internal static Object Clone(Object original, Transform parent, bool worldPose, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source is null)
            {
                Object copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, typeof(Object), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Behaviour b)
                    ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                if (pair.Key is Component c)
                    CopyFields(c, pair.Value, c is Transform ? typeof(Transform) : null, map);
            }
            Transform t = clone.m_Transform;
            if (!(parent is null))
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            if (worldPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent is null)
            {
                t.position = source.m_Transform.position;
                t.rotation = source.m_Transform.rotation;
            }
            if (loaded && InScene(clone))
                ActivateTree(clone);
            return map[original] as Object;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.m_Active = source.m_Active;
            map[source] = go;
            Transform from = source.m_Transform, to = go.m_Transform;
            if (from.GetType() != typeof(Transform))
                to = ReplaceTransform(go, from.GetType());
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)Create(c.GetType());
                copy.m_GameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children)
            {
                GameObject childClone = CloneTree(child.m_GameObject, map);
                childClone.m_Transform.m_Parent = to;
                to.children.Add(childClone.m_Transform);
            }
            return go;
        }

        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // Copies the fields declared below the engine's own base classes (or below stopAt).
        static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
        {
            // Unity's Instantiate copies only serialized fields: public or [SerializeField] ones
            // that are neither static nor readonly. This loop copies every instance field a script
            // class declares, including private, readonly and [NonSerialized] ones.
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AllMethods))
                    if (TryCopy(f.GetValue(from), map, out object value))
                        f.SetValue(to, value);
        }

        static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // Serializer-like copy: Objects remapped into the clone, values copied, arrays, lists, structs and
        // [Serializable] classes deep-copied; anything else keeps the value the clone was constructed with.
        static bool TryCopy(object value, Dictionary<object, object> map, out object result)
        {
            // Unity's serializer gives each field that holds a plain [Serializable] object its own
            // copy, and turns a null one into a new instance. Here map keeps references that were
            // shared in the original shared in the clone, and a null value stays null.
            result = value;
            if (value == null || value is string)
                return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out object mapped))
                    result = mapped;
                return true;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsPointer)
                return true;
            if (type.IsValueType)
            {
                if (!IsPlainStruct(type))
                    foreach (FieldInfo f in type.GetFields(AllMethods))
                        if (TryCopy(f.GetValue(value), map, out object fieldValue))
                            f.SetValue(value, fieldValue);
                return true;
            }
            if (map.TryGetValue(value, out object seen))
            {
                result = seen;
                return true;
            }
            if (value is Array array && type.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = result = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(TryCopy(array.GetValue(i), map, out object element) ? element : array.GetValue(i), i);
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = result = copy;
                foreach (object item in (IList)value)
                    copy.Add(TryCopy(item, map, out object element) ? element : item);
                return true;
            }
            if (type.IsClass && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Create(type);
                map[value] = result = copy;
                CopyFields(value, copy, null, map);
                return true;
            }
            return false;
        }

        static bool IsPlainStruct(Type type)
        {
            if (plainStructs.TryGetValue(type, out bool plain))
                return plain;
            plain = true;
            foreach (FieldInfo f in type.GetFields(AllMethods))
            {
                Type ft = f.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || ft.IsValueType && ft != type && IsPlainStruct(ft)))
                    plain = false;
            }
            return plainStructs[type] = plain;
        }
    }
}
