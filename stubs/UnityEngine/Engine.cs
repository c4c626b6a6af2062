// Stand-in for the Unity engine itself (the host the player and the tests drive): the object registry, the frame
// loop (Start, Update, Invoke, coroutines, LateUpdate, Destroy), scene loads from a table, the blank objects
// that stand in for what the editor would have wired, the device input and the text screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>();
        public static bool ScreenOn;
        public static Action<string> Log;
        public static readonly List<string> Errors = new List<string>();
        public static Type ElementType;
        // The views a scene shows from the start (a robot view beside every menu panel): made blank, they start active,
        // and the scene makes those that no field of its own refers to.
        public static readonly List<(string scene, Type view)> ShownFromStart = new List<(string, Type)>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(string name, bool additive, AsyncOperation op)> loads = new List<(string, bool, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<Type> building = new HashSet<Type>();
        static readonly Dictionary<Type, HashSet<FieldInfo>> madeByOwnCode = new Dictionary<Type, HashSet<FieldInfo>>();
        static int frameCount;
        const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        public static void Show(string line)
        {
            if (ScreenOn) Console.WriteLine(line);
        }

        public static void Reset(string persistentDataPath)
        {
            // OnDestroy may make objects again (a singleton); those go too.
            for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
                foreach (var go in objects.ToList()) DestroyNow(go);
            objects.Clear(); destroyQueue.Clear(); routines.Clear(); invokes.Clear(); loads.Clear(); Errors.Clear();
            Resources.prefabs.Clear();
            Application.OpenedURLs.Clear();
            Time.time = Time.deltaTime = Time.levelLoadTime = 0;
            Input.Clear();
            Application.loadedLevelName = "";
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Reload();
        }

        public static void LoadFirstScene(string name) => LoadScene(name, false);

        public static void SetTouches(params Touch[] touches) => Input.pendingTouches = touches;
        public static void SetMouse(Vector3 position, bool down) => Input.pendingMouse = (position, down);
        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);

        public static void Run(float seconds)
        {
            // Frames are counted, not timed: Run(0.5f) runs 30 frames and moves Time.time on by
            // 0.5 however long they take, while Unity's time follows the clock.
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) { Frame(); Thread.Sleep(1); }
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < maxSeconds) { Frame(); Thread.Sleep(1); }
            return done();
        }

        public static void Frame()
        {
            frameCount++;
            // Every frame here lasts exactly 1/60 s, where Unity measures each frame's real
            // duration.
            Time.deltaTime = 1f / 60f;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(Runs).ToList())
            {
                if (b.started || !Runs(b)) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator start) StartRoutine(b, start, "Start");
            }
            foreach (var b in behaviours) if (b.started && Runs(b)) Call(b, "Update");
            foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.target != null) Call(i.target, i.method);
            }
            RunRoutines(false);
            foreach (var b in behaviours) if (b.started && Runs(b)) Call(b, "LateUpdate");
            RunRoutines(true);
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            // Every requested load, asynchronous or not, is done at the end of the frame that
            // asked for it, so a coroutine waiting on its AsyncOperation resumes the next frame;
            // Unity may spread an asynchronous load over several frames.
            foreach (var l in loads.ToList())
            {
                loads.Remove(l);
                LoadScene(l.name, l.additive);
                l.op.isDone = true;
            }
        }

        static bool Runs(MonoBehaviour b) => b != null && b.enabled && b.go.activeInHierarchy;

        // Scenes: a scene is its root behaviour from the table; one the table lacks loads empty.
        internal static AsyncOperation RequestLoad(string name, bool additive)
        {
            var op = new AsyncOperation();
            loads.Add((name, additive, op));
            return op;
        }

        static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (var go in objects.ToList()) if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
                Time.levelLoadTime = Time.time;
            }
            Application.loadedLevelName = name;
            Show("scene: " + name);
            // A name missing from Scenes still loads, empty save for its ShownFromStart views,
            // where Unity reports an error for a level it lacks.
            if (Scenes.TryGetValue(name, out var root)) CreateBlank(root, true);
            foreach (var (scene, view) in ShownFromStart)
                if (scene == name && !FindAll(view, true).Any()) CreateBlank(view, true);
        }

        // Lifecycle calls and messages, found by name as Unity does; exceptions are logged and the frame goes on.
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var found = t.GetMethods(Declared).Where(m => m.Name == name && !m.IsStatic && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
                if (found != null) return found;
            }
            return null;
        }

        internal static object Call(MonoBehaviour target, string name)
        {
            if (!methods.TryGetValue((target.GetType(), name), out var m))
            {
                m = FindMethod(target.GetType(), name, null);
                if (m != null && m.GetParameters().Length != 0) m = null;
                methods[(target.GetType(), name)] = m;
            }
            return m == null ? null : Call(target, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            return null;
        }

        static void Report(Exception e)
        {
            Errors.Add(e.ToString());
            Log?.Invoke("Exception: " + e);
        }

        // Coroutines: the first step runs at once; later steps run after Update (or at the end of the frame).
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more = false;
            c.stepFrame = frameCount;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
            }
            if (!more || c.done)
            {
                c.done = true;
                routines.Remove(c);
                return;
            }
            c.waitingOn = c.routine.Current;
            if (c.waitingOn is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToList())
            {
                if (c.done || c.owner == null)
                {
                    c.done = true;
                    routines.Remove(c);
                }
                else if (c.waitingOn is WaitForEndOfFrame ? endOfFrame : !endOfFrame && c.stepFrame < frameCount && Ready(c.waitingOn, c.resumeTime))
                {
                    Step(c);
                }
            }
        }

        static bool Ready(object waitingOn, float resumeTime)
        {
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeTime;
                case Coroutine other: return other.done;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void StopRoutines(MonoBehaviour b)
        {
            foreach (var c in routines.Where(c => c.owner == (object)b)) c.done = true;
        }

        // Active state: Awake (once) and OnEnable when a behaviour becomes active, OnDisable when it stops.
        internal static List<(GameObject go, bool was)> ActiveStates(GameObject root)
        {
            var list = new List<(GameObject, bool)> { (root, root.activeInHierarchy) };
            foreach (Transform child in root.transform) list.AddRange(ActiveStates(child.gameObject));
            return list;
        }

        internal static void ApplyActiveChanges(List<(GameObject go, bool was)> before)
        {
            foreach (var (go, was) in before)
            {
                bool now = !go.destroyed && go.activeInHierarchy;
                if (was == now) continue;
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now) Awaken(b);
                    else
                    {
                        if (b.enabled) Call(b, "OnDisable");
                        StopRoutines(b);
                    }
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToList()) DestroyComponent(c, active);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored in silence; Unity logs an error and keeps the
                // component.
                if (c is Transform) return;
                DestroyComponent(c, c.go.activeInHierarchy);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour b)
            {
                if (active && b.enabled) Call(b, "OnDisable");
                if (b.awoken) Call(b, "OnDestroy");
                StopRoutines(b);
            }
            c.destroyed = true;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            var live = objects.Where(o => !o.destroyed && (includeInactive || o.activeInHierarchy)).ToList();
            return type == typeof(GameObject) ? live : live.SelectMany(o => o.components).Where(type.IsInstanceOfType).ToList();
        }

        // Instantiate: a deep copy of the object, its components' field values and its children;
        // references inside the copied tree point at the copies.
        internal static Object Copy(GameObject original, Component wanted)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            copy.SetActive(original.activeSelf);
            return wanted == null ? copy : map[wanted];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, active = false };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.active = child.gameObject.activeSelf;
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared & ~BindingFlags.Static))
                {
                    // The game's own classes keep what Unity serializes: public or [SerializeField] fields of serializable types.
                    bool serialized = !IsGame(t) || Serializable(f.FieldType)
                        && (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)) || f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField"));
                    if (f.IsInitOnly || !serialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        /// <summary>
        /// Unlike Unity, which serializes no nested container, a list of lists or an array of
        /// arrays counts as serializable here when its innermost element type does.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && t.Namespace == "UnityEngine"
            || (t.IsArray ? Serializable(t.GetElementType())
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serializable(t.GetGenericArguments()[0])
                : t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t));

        // Arrays and lists are copied, their elements remapped.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return (object)o != null && map.TryGetValue(o, out var copy) ? copy : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, an instance of a [Serializable] class included, is shared
            // between original and copy; Unity's serializer gives the copy an instance of its own.
            return value;
        }

        // Blank objects: what a scene or prefab load makes of a behaviour when no scene file is there.
        public static Component CreateBlank(Type componentType, bool active) => CreateBlank(componentType, active, true);

        static Component CreateBlank(Type componentType, bool active, bool inScene)
        {
            // Where Unity builds a scene from its file, the object here is named after the
            // component's type and stays inactive until its fields are wired.
            var go = new GameObject(componentType.Name) { active = false };
            var c = Blank(go, componentType);
            if (inScene && go.GetComponent(typeof(Engine).Assembly.GetType("UIPanel")) != null)
            {
                // A screen sits under the scene's NGUI root and its camera, as in NGUI's hierarchy.
                go.transform.parent = UiCamera();
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
            go.SetActive(active);
            return c;
        }

        // The scene's "UI Root" (scaled to 720 units high, as NGUI's root is) with its "Camera", made blank when there is none.
        static Transform UiCamera()
        {
            var root = objects.FirstOrDefault(o => o.name == "UI Root" && !o.destroyed && o.transform.parent == null);
            if (root != null) return root.transform.GetChild(0);
            root = new GameObject("UI Root");
            root.transform.localScale = Vector3.one * (2f / 720f);
            var camera = Child(root, "Camera", typeof(Camera));
            var uiCamera = typeof(Engine).Assembly.GetType("UICamera");
            if (uiCamera != null) camera.gameObject.AddComponent(uiCamera);
            return camera.transform;
        }

        internal static Component MakePrefab(Type componentType)
        {
            var c = CreateBlank(componentType, false, false);
            // Taken out of the registry, the prefab is never run, found by FindAll or destroyed by
            // a scene load.
            foreach (var (go, _) in ActiveStates(c.gameObject)) objects.Remove(go);
            c.gameObject.active = true; // saved active, as a popup prefab is; outside the scene nothing of it runs
            return c;
        }

        static bool IsGame(Type t) => t.Assembly != typeof(Engine).Assembly;

        static Component Blank(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            var panel = typeof(Engine).Assembly.GetType("UIPanel");
            for (var t = type; t != null; t = t.BaseType)
                if (t.FullName == "FENRIREX.ViewController" && panel != null) go.AddComponent(panel);
            var c = go.AddComponent(type);
            // Missing sound is a silent clip, an hour long, so a beat played on it keeps looping.
            if (c is AudioSource source) source.clip = new AudioClip { length = 3600f };
            // The building set ends wiring cycles: a type reached again while its own wiring is
            // under way comes back added but unwired, so types whose fields make each other stop
            // there.
            if (!IsGame(type) || !building.Add(type)) return c;
            try
            {
                Wire(c);
            }
            finally
            {
                building.Remove(type);
            }
            return c;
        }

        static void Wire(Component c)
        {
            var type = c.GetType();
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // A field of any screen's type (a back or next screen) names no one object: the game sets it as it shows a screen.
                if (f.IsInitOnly || f.GetValue(c) != null || f.FieldType.IsAbstract || f.FieldType.FullName == "FENRIREX.ViewController" || MadeByOwnCode(f.DeclaringType).Contains(f)) continue;
                // A GameObject field gets a new child named after the field; an engine-component
                // field gets such a child carrying that component; a game-component field gets the
                // first live one anywhere, inactive ones too, else a new blank one, active only if
                // ShownFromStart lists its type.
                if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.go, f.Name, null).gameObject);
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                    f.SetValue(c, IsGame(f.FieldType)
                        ? FindAll(f.FieldType, true).FirstOrDefault() ?? CreateBlank(f.FieldType, ShownFromStart.Exists(v => v.view == f.FieldType))
                        : Child(c.go, f.Name, f.FieldType));
                else if (Serializable(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(c, Empty(f.FieldType));
            }
            var gameTypes = new List<Type>();
            for (var t = type; t != null && IsGame(t); t = t.BaseType) gameTypes.Add(t);
            foreach (var (name, childType) in gameTypes.SelectMany(LookedUpChildren).ToList())
            {
                var parent = c.transform;
                foreach (var part in name.Split('/'))
                    parent = parent.FindChild(part) ?? Child(parent.gameObject, part, null).transform;
                if (childType != null && parent.GetComponent(childType) == null) Blank(parent.gameObject, childType);
            }
            foreach (var own in gameTypes.SelectMany(OwnComponents).Distinct().ToList())
                if (c.go.GetComponent(own) == null) Blank(c.go, own);
            foreach (var m in gameTypes.SelectMany(t => t.GetMethods(Declared)).Where(m => m.Name.EndsWith("_OnClick") && m.Name.Length > 8))
            {
                // The 8 characters cut off are "_OnClick": a method Play_OnClick wants a child
                // named Play, made if absent, or given an ElementType component when it lacks one.
                var element = m.Name.Substring(0, m.Name.Length - 8);
                var found = c.go.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == element);
                if (found == null) Child(c.go, element, ElementType);
                else if (ElementType != null && found.GetComponent(ElementType) == null) Blank(found.gameObject, ElementType);
            }
        }

        // What Unity's serializer makes of a field the scene left empty: an array or list empty, a curve empty, a string "".
        static object Empty(Type t) =>
            t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : t == typeof(string) ? "" : t == typeof(AnimationCurve) ? new AnimationCurve()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) : null;

        static Component Child(GameObject parent, string name, Type type)
        {
            var go = new GameObject(name);
            go.transform.parentTransform = parent.transform;
            parent.transform.children.Add(go.transform);
            return type == null ? go.transform : Blank(go, type);
        }

        // Public fields the type declares empty (`= null`) and then fills itself (a spinner it creates): the editor
        // left them empty.
        static HashSet<FieldInfo> MadeByOwnCode(Type type)
        {
            if (madeByOwnCode.TryGetValue(type, out var made)) return made;
            var emptied = new HashSet<FieldInfo>();
            made = new HashSet<FieldInfo>();
            foreach (var t in new[] { type }.Concat(type.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public)))
                foreach (var m in t.GetMethods(Declared).Cast<MethodBase>().Concat(t.GetConstructors(Declared)))
                {
                    var il = m.GetMethodBody()?.GetILAsByteArray();
                    // Each store to a field is checked: a constructor's store right after a null
                    // load marks the field emptied, a store from any other method marks it made,
                    // and only fields in both sets are kept; byte runs that merely look like a
                    // store and don't resolve are skipped.
                    for (int i = 1; il != null && i + 5 <= il.Length; i++)
                    {
                        if (il[i] != 0x7D) continue;
                        try
                        {
                            var f = t.Module.ResolveField(BitConverter.ToInt32(il, i + 1), t.IsGenericType ? t.GetGenericArguments() : null, null);
                            if (f.DeclaringType != type || !f.IsPublic) continue;
                            if (m.IsConstructor && t == type && il[i - 1] == 0x14) emptied.Add(f);
                            else if (!m.IsConstructor) made.Add(f);
                        }
                        catch (Exception) { }
                    }
                }
            made.IntersectWith(emptied);
            return madeByOwnCode[type] = made;
        }

        // The names a type's own code looks children up by: ldstr "x" followed at once by a call to
        // FindChildWithName / FindChildWithName<T> / FindChild, or by an index ("img_frame_" + i: ldloca.s or ldarga.s,
        // int.ToString, string.Concat) first, which names the children x0 to x15 (a spinner's 13 frames, the garage's 3 slots).
        static IEnumerable<(string, Type)> LookedUpChildren(Type type)
        {
            var found = new List<(string, Type)>();
            foreach (var t in new[] { type }.Concat(type.GetNestedTypes(BindingFlags.NonPublic | BindingFlags.Public)))
            {
                var bodies = t.GetMethods(Declared).Cast<MethodBase>().Concat(t.GetConstructors(Declared));
                foreach (var m in bodies)
                {
                    var il = m.GetMethodBody()?.GetILAsByteArray();
                    if (il == null) continue;
                    MethodBase CallAt(int at) => il[at] != 0x28 && il[at] != 0x6F ? null : t.Module.ResolveMethod(BitConverter.ToInt32(il, at + 1),
                        t.IsGenericType ? t.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null);
                    // Offsets follow the pattern: the string token is in the 4 bytes after the
                    // string load, the lookup call starts 5 bytes on, or, when indexed, ToString
                    // sits at 7, Concat at 12 and the lookup at 17.
                    for (int i = 0; i + 10 <= il.Length; i++)
                    {
                        if (il[i] != 0x72 || il[i + 4] != 0x70) continue;
                        try
                        {
                            bool indexed = (il[i + 5] == 0x12 || il[i + 5] == 0x0F) && CallAt(i + 7)?.Name == "ToString" && CallAt(i + 12)?.Name == "Concat";
                            var callee = CallAt(indexed ? i + 17 : i + 5);
                            if (callee?.Name != "FindChildWithName" && callee?.Name != "FindChild") continue;
                            var childType = callee.IsGenericMethod ? callee.GetGenericArguments()[0] : null;
                            if (childType != null && (childType.IsGenericParameter || childType.IsAbstract)) childType = null;
                            string name = t.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
                            for (int n = 0; n < (indexed ? 16 : 1); n++) found.Add((indexed ? name + n : name, childType));
                        }
                        catch (Exception) { }
                    }
                }
            }
            return found;
        }

        // The engine components a type's own code takes from its own object (this.GetComponent<T>(), or InChildren from its
        // model), as its prefab carries them.
        static IEnumerable<Type> OwnComponents(Type type)
        {
            foreach (var m in type.GetMethods(Declared))
            {
                var il = m.GetMethodBody()?.GetILAsByteArray();
                if (il == null) continue;
                for (int i = 0; i + 6 <= il.Length; i++)
                {
                    // Only calls made right after loading this count, so GetComponent on another
                    // object's reference is ignored; Transform is always there and an abstract
                    // type can't be added, so both are left out.
                    if (il[i] != 0x02 || (il[i + 1] != 0x28 && il[i + 1] != 0x6F)) continue;
                    MethodBase callee;
                    try { callee = type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 2), null, m.IsGenericMethod ? m.GetGenericArguments() : null); }
                    catch (Exception) { continue; }
                    if (callee.Name != "GetComponent" && callee.Name != "GetComponentInChildren" || !callee.IsGenericMethod) continue;
                    var t = callee.GetGenericArguments()[0];
                    if (t.Namespace == "UnityEngine" && !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && t != typeof(Transform)) yield return t;
                }
            }
        }

        // The device stand-in taps the element as NGUI's UICamera does: SendMessage("OnClick"). A list cell that takes
        // the OnClick itself is tapped by its name too.
        public static bool Tap(string name)
        {
            // An object is tapped when some ancestor's behaviour has a method of its name plus
            // "_OnClick"; failing that, the first active object of the name whose own
            // non-ElementType behaviour has OnClick gets the message, and false means nothing was
            // tapped.
            foreach (var go in objects.Where(o => o.name == name && o.activeInHierarchy).ToList())
            {
                for (var t = go.transform.parent; t != null; t = t.parent)
                {
                    if (t.gameObject.components.OfType<MonoBehaviour>().Any(b => FindMethod(b.GetType(), name + "_OnClick", null) != null))
                    {
                        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                        return true;
                    }
                }
            }
            var cell = objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy
                && o.components.OfType<MonoBehaviour>().Any(b => b.GetType() != ElementType && FindMethod(b.GetType(), "OnClick", null) != null));
            cell?.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            return cell != null;
        }
    }
}
