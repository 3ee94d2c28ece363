// Stand-in for the Unity player's runtime: the frame loop, lifecycle messages found by reflection,
// coroutines, Instantiate's serializer-like copy, deferred Destroy, scene loads, and the static
// services Time, Debug, Resources, Cursor and Application. Engine is the surface the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const int DONT_DESTROY = -1;
        /// <summary>
        /// Every frame advances by exactly this step, scaled by timeScale, so Time.deltaTime is
        /// constant; in Unity frame times vary, and FixedUpdate runs zero or several times per
        /// frame to keep its own fixed step.
        /// </summary>
        public const float FIXED_STEP = 0.02f;

        /// <summary>
        /// While set, new GameObjects are assets: in no scene, never sent a message.
        /// </summary>
        public static bool building_assets;

        /// <summary>
        /// The builders of the scenes in build order, given by the host.
        /// </summary>
        public static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();

        /// <summary>
        /// Where printed lines go (logs, errors, audio); every line is also kept in log.
        /// </summary>
        public static Action<string> output;
        public static readonly List<string> log = new List<string>();
        public static int error_count;
        public static bool quit_requested;

        internal static bool loading;
        internal static int active_scene = -1;
        internal static int pending_scene = -1;
        internal static double time;
        internal static int frame;
        internal static float time_scale = 1f;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public int wake_frame;
            public double wake_time = -1;
            public bool eof;
            public bool done;
        }

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<(Object obj, double due)> doomed = new List<(Object obj, double due)>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        /// <summary>
        /// Forgets every object, asset, input action and timer, as a fresh start of the player.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToArray())
            {
                MarkDestroyed(g);
            }
            roots.Clear();
            doomed.Clear();
            routines.Clear();
            Resources.Clear();
            Physics2D.Clear();
            InputSystem.InputAction.Clear();
            SceneManager.Clear();
            log.Clear();
            error_count = 0;
            quit_requested = false;
            loading = false;
            building_assets = false;
            active_scene = -1;
            pending_scene = -1;
            time = 0;
            frame = 0;
            time_scale = 1f;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        internal static void Print(string line)
        {
            line = line ?? "Null";
            log.Add(line);
            output?.Invoke(line);
        }

        internal static void LogException(Exception e)
        {
            error_count++;
            string[] trace = (e.StackTrace ?? "").Split('\n');
            Print("[error] " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", trace.Take(4)));
        }

        // ---------------------------------------------------------------- frames

        /// <summary>
        /// Runs frames for the given seconds of real time, one frame per 0.02 s.
        /// </summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FIXED_STEP);
            for (int i = 0; i < frames && !quit_requested; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            frame++;
            time += FIXED_STEP * time_scale;

            foreach (MonoBehaviour mb in Behaviours())
            {
                EnsureStarted(mb);
            }
            // While timeScale is above zero, FixedUpdate and the physics step run once each frame
            // at any scale, so at timeScale 0.5 they run as often as at 1; Unity runs them less
            // often as the scale drops, and, as here, not at all at zero.
            if (time_scale > 0)
            {
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (EnsureStarted(mb))
                    {
                        Send(mb, "FixedUpdate");
                    }
                }
                Physics2D.Step(ActiveObjects().ToList());
            }
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (EnsureStarted(mb))
                {
                    Send(mb, "Update");
                }
            }
            foreach (GameObject g in ActiveObjects().ToList())
            {
                foreach (Animator a in g.components.OfType<Animator>().ToArray())
                {
                    if (a.enabled && !a.destroyed)
                    {
                        Guard(a.Tick);
                    }
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.done && !r.eof && Alive(r) && (r.wake_time >= 0 ? time >= r.wake_time - 1e-6 : frame >= r.wake_frame))
                {
                    Advance(r);
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!r.done && r.eof && Alive(r))
                {
                    r.eof = false;
                    Advance(r);
                }
            }
            routines.RemoveAll(r => r.done || !Alive(r));
            DestroyDue();
            if (pending_scene >= 0)
            {
                int index = pending_scene;
                pending_scene = -1;
                LoadSceneNow(index);
                DestroyDue();
            }
        }

        private static void DestroyDue()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = doomed.Where(d => d.due <= time + 1e-6).ToList();
                if (due.Count == 0)
                {
                    break;
                }
                doomed.RemoveAll(d => d.due <= time + 1e-6);
                foreach (var d in due)
                {
                    DestroyNow(d.obj);
                }
            }
        }

        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in ActiveObjects())
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Start runs once, before the first FixedUpdate or Update; false when the behaviour should
        /// not run now.
        /// </summary>
        private static bool EnsureStarted(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.enabled || !mb.m_go.activeInHierarchy)
            {
                return false;
            }
            if (!mb.started)
            {
                mb.started = true;
                Send(mb, "Start");
            }
            return !mb.destroyed && mb.enabled && mb.m_go.activeInHierarchy;
        }

        /// <summary>
        /// Active scene objects, parents before children.
        /// </summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            Stack<GameObject> stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                stack.Push(roots[i]);
            }
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                if (!g.active_self || g.destroyed)
                {
                    continue;
                }
                yield return g;
                List<Transform> children = g.transform.children;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    stack.Push(children[i].m_go);
                }
            }
        }

        // ---------------------------------------------------------------- messages

        internal static void Send(Object target, string method, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), method, arg != null);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(target, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, bool with_arg)
        {
            var key = (type, name, with_arg);
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (with_arg ? 1 : 0));
                if (found != null)
                {
                    break;
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>
        /// Awake once and OnEnable for the active part of the hierarchy under g.
        /// </summary>
        private static void Wake(GameObject g)
        {
            if (!g.active_self || g.destroyed)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Send(mb, "Awake");
                    }
                    if (mb.enabled && !mb.enable_sent && !mb.destroyed && g.activeInHierarchy)
                    {
                        mb.enable_sent = true;
                        Send(mb, "OnEnable");
                    }
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (g.activeInHierarchy)
                {
                    Wake(child.m_go);
                }
            }
        }

        /// <summary>
        /// OnDisable for what was active under g, and its coroutines stop.
        /// </summary>
        private static void Sleep(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    routines.RemoveAll(r => r.owner == mb);
                    if (mb.enable_sent)
                    {
                        mb.enable_sent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.m_go.active_self)
                {
                    Sleep(child.m_go);
                }
            }
        }

        private static bool Quiet(GameObject g) => g.is_asset || loading || g.destroyed;

        private static void Refresh(GameObject g, bool was_active)
        {
            if (Quiet(g))
            {
                return;
            }
            bool now = g.activeInHierarchy;
            if (now && !was_active)
            {
                Wake(g);
            }
            else if (!now && was_active)
            {
                Sleep(g);
            }
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.active_self == value)
            {
                return;
            }
            bool was = g.activeInHierarchy;
            g.active_self = value;
            Refresh(g, was);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || Quiet(mb.m_go) || !mb.awoken || !mb.m_go.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.enable_sent)
            {
                mb.enable_sent = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.enable_sent)
            {
                mb.enable_sent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            // Adding a component here does not add the components that RequireComponent names, and
            // it does not refuse a second copy of a type marked DisallowMultipleComponent; Unity's
            // AddComponent does both.
            Component c = (Component)Activator.CreateInstance(type);
            c.m_go = g;
            g.components.Add(c);
            FillNulls(c);
            if (c is MonoBehaviour mb && !Quiet(g) && g.activeInHierarchy)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.enabled && !mb.destroyed && g.activeInHierarchy && !mb.enable_sent)
                {
                    mb.enable_sent = true;
                    Send(mb, "OnEnable");
                }
            }
            return c;
        }

        // ---------------------------------------------------------------- hierarchy

        internal static void AddRoot(GameObject g, int scene)
        {
            g.scene_index = scene;
            roots.Add(g);
        }

        internal static Scene SceneOf(GameObject g)
        {
            int index = g.transform.root.m_go.scene_index;
            return index == DONT_DESTROY ? new Scene(DONT_DESTROY, "DontDestroyOnLoad") : SceneManager.SceneAt(index);
        }

        internal static void SetParent(Transform t, Transform p)
        {
            GameObject g = t.m_go;
            bool was = g.activeInHierarchy;
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            int scene = t.root.m_go.scene_index;
            if (t.m_parent is null)
            {
                roots.Remove(g);
            }
            else
            {
                t.m_parent.children.Remove(t);
            }
            t.m_parent = p;
            if (p is null)
            {
                if (!g.is_asset)
                {
                    AddRoot(g, scene);
                }
            }
            else
            {
                p.children.Add(t);
            }
            t.position = position;
            t.rotation = rotation;
            Vector3 parent_scale = p is null ? Vector3.one : p.lossyScale;
            t.localScale = new Vector3(Transform.Divide(scale.x, parent_scale.x), Transform.Divide(scale.y, parent_scale.y), Transform.Divide(scale.z, parent_scale.z));
            Refresh(g, was);
        }

        /// <summary>
        /// The whole root hierarchy of any object, child or not, is kept across loads with no
        /// warning, whereas Unity warns about an object that is neither a root nor a component on a
        /// root.
        /// </summary>
        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.m_go;
            if (g != null)
            {
                g.transform.root.m_go.scene_index = DONT_DESTROY;
            }
        }

        // ---------------------------------------------------------------- instantiate

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                FillNulls(copy);
                Send(copy, "Awake");
                return (T)(object)copy;
            }
            GameObject source = original as GameObject ?? ((Component)(object)original).m_go;
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            // When a parent is given, the position and rotation arguments are ignored and the
            // clone keeps the source's local transform under that parent; Unity's Instantiate with
            // a position, rotation and parent places the clone at that world position and
            // rotation.
            if (parent is null)
            {
                AddRoot(clone, active_scene);
                clone.transform.position = position ?? source.transform.position;
                clone.transform.rotation = position.HasValue ? rotation : source.transform.rotation;
            }
            else
            {
                clone.transform.m_parent = parent;
                parent.children.Add(clone.transform);
            }
            if (!Quiet(clone) && clone.activeInHierarchy)
            {
                Wake(clone);
            }
            return original is GameObject ? (T)(object)clone : (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform t = (Transform)Activator.CreateInstance(source.transform.GetType());
            GameObject g = new GameObject(t);
            g.name = source.name;
            g.tag = source.tag;
            g.layer = source.layer;
            g.active_self = source.active_self;
            map[source] = g;
            map[source.transform] = t;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.m_go = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject child_copy = CloneTree(child.m_go, map);
                child_copy.transform.m_parent = t;
                t.children.Add(child_copy.transform);
            }
            return g;
        }

        /// <summary>
        /// The fields Unity serializes: public or [SerializeField], not static, readonly or
        /// [NonSerialized], of a serializable type.
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] found))
            {
                return found;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && Serializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields[type] = found = list.ToArray();
            return found;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && Serializable(t.GetElementType());
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !IsList(e) && Serializable(e);
            }
            if (t.IsValueType)
            {
                // Only UnityEngine structs count, so a user struct marked [Serializable], which
                // Unity serializes, is skipped, and a clone keeps that field's initial value
                // instead of the source's.
                return t.Namespace == "UnityEngine";
            }
            return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null field of a [Serializable] class type stays null in the clone, and FillNulls
            // leaves it null too, whereas Unity's deserializer gives such a field a new instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                Array a = (Array)value;
                Array copy = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), e, map), i);
                }
                return copy;
            }
            if (IsList(type))
            {
                Type e = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, e, map));
                }
                return copy;
            }
            if (type.IsClass && type != typeof(string))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Null serialized arrays, lists and strings become empty, as after deserialization.
        /// </summary>
        internal static void FillNulls(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                if (f.FieldType.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (IsList(f.FieldType))
                {
                    f.SetValue(target, Activator.CreateInstance(f.FieldType));
                }
                else if (f.FieldType == typeof(string))
                {
                    f.SetValue(target, "");
                }
            }
        }

        /// <summary>
        /// A ScriptableObject asset as Unity loads it: empty collections filled, then Awake.
        /// </summary>
        internal static void LoadAsset(ScriptableObject so)
        {
            FillNulls(so);
            Send(so, "Awake");
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float seconds)
        {
            if (obj == null)
            {
                return;
            }
            doomed.Add((obj, time + seconds));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject g)
            {
                if (!g.is_asset)
                {
                    if (g.activeInHierarchy)
                    {
                        Sleep(g);
                    }
                    SendDestroy(g);
                }
                if (g.transform.m_parent is null)
                {
                    roots.Remove(g);
                }
                else
                {
                    g.transform.m_parent.children.Remove(g.transform);
                }
                MarkDestroyed(g);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    routines.RemoveAll(r => r.owner == mb);
                    if (mb.enable_sent)
                    {
                        mb.enable_sent = false;
                        Send(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
                c.destroyed = true;
                c.m_go.components.Remove(c);
            }
            else if (obj is ScriptableObject so)
            {
                so.destroyed = true;
                Send(so, "OnDestroy");
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void SendDestroy(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    Send(mb, "OnDestroy");
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                SendDestroy(child.m_go);
            }
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in g.transform.children)
            {
                MarkDestroyed(child.m_go);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it)
        {
            if (!owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, it = it };
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        private static bool Alive(Routine r) => !r.owner.destroyed && r.owner.m_go.activeInHierarchy;

        private static void Advance(Routine r)
        {
            try
            {
                if (!r.it.MoveNext())
                {
                    r.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                r.done = true;
                LogException(e);
                return;
            }
            r.eof = false;
            r.wake_time = -1;
            if (r.it.Current is WaitForSeconds w)
            {
                r.wake_time = time + w.seconds;
            }
            else if (r.it.Current is WaitForEndOfFrame)
            {
                r.eof = true;
            }
            else
            {
                // Any yielded value other than WaitForSeconds and WaitForEndOfFrame resumes on the
                // next frame, including WaitForFixedUpdate, WaitUntil, a Coroutine or a nested
                // IEnumerator, whereas Unity waits for the fixed step, the condition or the nested
                // coroutine.
                r.wake_frame = frame + 1;
            }
        }

        // ---------------------------------------------------------------- scenes

        private static void LoadSceneNow(int index)
        {
            Scene old = SceneManager.GetActiveScene();
            foreach (GameObject g in roots.ToArray())
            {
                if (g.scene_index != DONT_DESTROY)
                {
                    DestroyNow(g);
                }
            }
            active_scene = index;
            loading = true;
            try
            {
                scenes[index].build();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject g in roots.ToArray())
            {
                if (g.scene_index == index && !g.destroyed)
                {
                    Wake(g);
                }
            }
            SceneManager.RaiseChanged(old, SceneManager.GetActiveScene());
        }
    }

    public static class Time
    {
        /// <summary>
        /// Inside FixedUpdate this still gives the scaled frame step, whereas Unity returns
        /// fixedDeltaTime there.
        /// </summary>
        public static float deltaTime => Engine.FIXED_STEP * Engine.time_scale;
        /// <summary>
        /// This is fixed and read-only here, whereas Unity lets code set the fixed step.
        /// </summary>
        public static float fixedDeltaTime => Engine.FIXED_STEP;
        public static float time => (float)Engine.time;

        public static float timeScale
        {
            get => Engine.time_scale;
            set => Engine.time_scale = value;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());

        public static void LogWarning(object message) => Engine.Print("[warning] " + message);

        public static void LogError(object message)
        {
            Engine.error_count++;
            Engine.Print("[error] " + message);
        }
    }

    /// <summary>
    /// The assets the host registers under their paths; look-ups ignore case.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            assets[path.ToLowerInvariant()] = asset;
            if (asset is ScriptableObject so)
            {
                Engine.LoadAsset(so);
            }
        }

        internal static void Clear()
        {
            foreach (Object o in assets.Values)
            {
                o.destroyed = true;
            }
            assets.Clear();
        }

        public static Object Load(string path) => assets.TryGetValue(path.ToLowerInvariant(), out Object o) ? o : null;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Only assets under path plus a slash match, so an empty path matches nothing where
            // Unity loads everything in Resources, and a path naming one asset returns none where
            // Unity returns that asset.
            string prefix = path.ToLowerInvariant().TrimEnd('/') + "/";
            return assets.Where(a => a.Key.StartsWith(prefix) && a.Value is T).Select(a => (T)a.Value).ToArray();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.quit_requested = true;
        }
    }
}
