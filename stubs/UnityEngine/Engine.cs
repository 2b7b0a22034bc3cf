// Stand-in for the Unity engine (not Unity): the runtime a host drives. Scenes and their roots, messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy...), the frame loop with its layout pass, coroutines, timers,
// Destroy at frame end, Instantiate's deep copy, Find*, and a main-thread SynchronizationContext.
// Engine is the host's entry point; the project names it only in its scene building (AddScene, NewPrefab).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        #region Scenes
        static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        static readonly Dictionary<int, List<GameObject>> roots = new Dictionary<int, List<GameObject>>();
        internal static Scene activeScene = new Scene("", -1, 1);
        internal static readonly Scene dontDestroyScene = new Scene("DontDestroyOnLoad", -1, -1);
        internal static readonly Scene assetScene = new Scene("Assets", -1, -2);
        static int nextSceneHandle = 2;
        static int buildingPrefabs, buildingScene;
        static (string name, int index)? pendingLoad;

        /// <summary>Registers a scene of the build, in build order, with the code that builds its content.</summary>
        public static void AddScene(string name, Action build)
        {
            buildScenes.RemoveAll(s => s.name == name);
            buildScenes.Add((name, build));
        }

        internal static IReadOnlyList<(string name, Action build)> BuildScenes => buildScenes;

        /// <summary>Creates a prefab: an original that is not in a scene (not found, not updated, no messages).</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            buildingPrefabs++;
            try { return new GameObject(name, components); }
            finally { buildingPrefabs--; }
        }

        internal static Scene NewObjectScene() => buildingPrefabs > 0 ? assetScene : activeScene;

        static List<GameObject> RootsOf(Scene s)
        {
            if (!roots.TryGetValue(s.handle, out var list)) roots[s.handle] = list = new List<GameObject>();
            return list;
        }
        internal static void AddRoot(GameObject go) => RootsOf(go.scene).Add(go);
        internal static void RemoveRoot(GameObject go) => RootsOf(go.scene).Remove(go);
        internal static int RootIndex(GameObject go) => RootsOf(go.scene).IndexOf(go);
        internal static void MoveRoot(GameObject go, Scene from, Scene to) { RootsOf(from).Remove(go); RootsOf(to).Add(go); }
        internal static GameObject[] RootsArray(Scene s) => RootsOf(s).ToArray();
        /// <summary>The roots of the active scene, then those kept with DontDestroyOnLoad (the host shows both).</summary>
        public static GameObject[] Roots() => RootsOf(activeScene).Concat(RootsOf(dontDestroyScene)).ToArray();

        internal static void RequestLoad(string name, int index) => pendingLoad = (name, index);

        static void LoadPending()
        {
            if (pendingLoad == null) return;
            var (name, index) = pendingLoad.Value;
            pendingLoad = null;
            if (name != null) index = buildScenes.FindIndex(s => s.name == name);
            if (index < 0 || index >= buildScenes.Count) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            Scene old = activeScene;
            foreach (GameObject go in RootsOf(old).ToArray()) DestroyNow(go);
            roots.Remove(old.handle);
            activeScene = new Scene(buildScenes[index].name, index, nextSceneHandle++);
            buildingScene++;
            try { buildScenes[index].build?.Invoke(); }
            finally { buildingScene--; }
            foreach (GameObject go in RootsOf(activeScene).ToArray()) if (go.activeSelf) Activate(go);
            SceneManager.RaiseLoaded(activeScene);
        }
        #endregion

        #region Frame loop
        /// <summary>
        /// Every frame advances time by this fixed step, whatever real time has passed; Unity
        /// measures deltaTime from the real frame time.
        /// </summary>
        public static float deltaTime = 0.02f;
        internal static float time;
        internal static int frameCount;
        internal static bool transformsMoved, inFrame;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static MainThreadContext context;
        static int mainThread;
        /// <summary>Called at the start of each frame, before Update: the host feeds input here.</summary>
        public static event Action beforeUpdate;

        /// <summary>Starts the engine: the project's [RuntimeInitializeOnLoadMethod] code runs, then scene 0 loads.</summary>
        public static void Start(params Assembly[] project)
        {
            mainThread = Environment.CurrentManagedThreadId;
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            var inits = project.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).ToList();
            // Every load type other than AfterSceneLoad runs here together, in reflection order,
            // before scene 0 loads; Unity runs these in separate phases (SubsystemRegistration,
            // AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad).
            foreach (var (m, a) in inits) if (a.loadType != RuntimeInitializeLoadType.AfterSceneLoad) m.Invoke(null, null);
            RequestLoad(null, 0);
            LoadPending();
            foreach (var (m, a) in inits) if (a.loadType == RuntimeInitializeLoadType.AfterSceneLoad) m.Invoke(null, null);
        }

        /// <summary>Destroys every object and forgets the scenes (between tests).</summary>
        public static void Reset()
        {
            foreach (var list in roots.Values.ToArray()) foreach (GameObject go in list.ToArray()) DestroyNow(go);
            roots.Clear(); destroyQueue.Clear(); startQueue.Clear(); timers.Clear(); coroutines.Clear();
            buildScenes.Clear(); pendingLoad = null; beforeUpdate = null;
            activeScene = new Scene("", -1, 1);
            SceneManager.Clear();
            Input.Reset();
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            inFrame = true;
            try
            {
                frameCount++;
                time += deltaTime;
                context?.Pump();
                RunTimers();
                RunStarts();
                beforeUpdate?.Invoke();
                // Layout groups place their children here, before the pointer events and Update,
                // so positions changed in Update are laid out only in the next frame; Unity
                // rebuilds layout after LateUpdate, just before the canvas renders.
                Layout();
                SendMouseEvents();
                foreach (Behaviour b in Live<Behaviour>()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
                StepCoroutines();
                foreach (Behaviour b in Live<Behaviour>()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
                Physics2D.UpdateTriggers();
                Input.EndFrame();
                ProcessDestroyQueue();
                LoadPending();
            }
            finally { inFrame = false; }
        }

        /// <summary>Runs frames for that much time, at the pace of real time (so that I/O comes back as it would).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)MathF.Round(seconds / deltaTime));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 1; i <= frames; i++)
            {
                Frame();
                int ahead = (int)(i * deltaTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
        }

        /// <summary>Runs frames until the condition holds or the real time is out; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            long end = Environment.TickCount64 + (long)(timeoutSeconds * 1000);
            while (!condition())
            {
                if (Environment.TickCount64 > end) return false;
                Frame(); Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>The active layout groups place their children (each frame, before the pointer's raycast).</summary>
        public static void Layout()
        {
            foreach (UI.LayoutGroup group in Live<UI.LayoutGroup>()) if (group.isActiveAndEnabled) group.SetLayout();
        }

        internal static void After(float seconds, Action action) => timers.Add((time + seconds, action));

        static void RunTimers()
        {
            var due = timers.Where(t => t.at <= time).ToList();
            timers.RemoveAll(t => t.at <= time);
            foreach (var t in due) Guard(t.action);
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Behaviour b in batch)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started) continue;
                    if (!b.isActiveAndEnabled) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == mainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
            public void Pump()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item)) Guard(() => item.Item1(item.Item2));
            }
        }
        #endregion

        #region Objects and messages
        /// <summary>The live (scene and DontDestroyOnLoad) GameObjects, depth first.</summary>
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var result = new List<GameObject>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.gameObject.activeSelf) return;
                result.Add(t.gameObject);
                foreach (Transform c in t.children) Walk(c);
            }
            foreach (GameObject go in RootsOf(activeScene).ToArray()) Walk(go.transform);
            foreach (GameObject go in RootsOf(dontDestroyScene).ToArray()) Walk(go.transform);
            return result;
        }

        static IEnumerable<T> Live<T>() => AllObjects(false).SelectMany(g => g.components.OfType<T>()).ToList();

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) return AllObjects(includeInactive);
            return AllObjects(includeInactive).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        internal static GameObject FindByPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in AllObjects(false))
            {
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t?.parent)
                    if (t == null || t.name != parts[i]) { match = false; break; }
                if (match && (!path.StartsWith("/") || t == null)) return go;
            }
            return null;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on one component, if its type has it; exceptions are logged as Unity does.</summary>
        internal static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            object[] a = ps.Length == 0 ? null : ps.Length == args.Length ? args : null;
            if (ps.Length > 0 && a == null) return;
            Guard(() => m.Invoke(c, a));
        }

        internal static void Call(GameObject go, string name, params object[] args)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
                if (b.isActiveAndEnabled && !b.destroyed) Call(b, name, args);
        }

        static bool Awakens(GameObject go) => go.scene.handle != assetScene.handle && buildingScene == 0 && !go.destroyed;

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour) InitSerialized(c);
            if (c is Behaviour b && Awakens(c.gameObject) && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.awakened) { b.awakened = true; Call(b, "Awake"); }
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (!b.awakened) { Wake(b); return; }
            b.enabledCalled = true;
            Call(b, "OnEnable");
            if (!b.started && !b.startQueued) { b.startQueued = true; startQueue.Add(b); }
        }

        internal static void Activate(GameObject go)
        {
            if (!Awakens(go)) return;
            var list = new List<GameObject>();
            void Walk(Transform t) { if (!t.gameObject.activeSelf) return; list.Add(t.gameObject); foreach (Transform c in t.children) Walk(c); }
            Walk(go.transform);
            foreach (GameObject g in list)
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                    if (!b.destroyed && g.activeInHierarchy) Wake(b);
        }

        internal static void Deactivate(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { if (!t.gameObject.activeSelf && t.gameObject != go) return; list.Add(t.gameObject); foreach (Transform c in t.children) Walk(c); }
            Walk(go.transform);
            foreach (GameObject g in list)
            {
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                    if (b.enabledCalled && b.enabled) { b.enabledCalled = false; Call(b, "OnDisable"); }
                StopCoroutines(g);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is Component comp && !(obj is Transform))
            {
                if (comp is Behaviour b)
                {
                    if (b.enabledCalled && b.enabled && comp.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    if (b.awakened) Call(b, "OnDestroy");
                    if (b is MonoBehaviour mb) StopCoroutines(mb);
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
                return;
            }
            GameObject go = obj is Transform tr ? tr.gameObject : (GameObject)obj;
            if (go.destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            var all = new List<GameObject>();
            void Walk(Transform t) { all.Add(t.gameObject); foreach (Transform c in t.children) Walk(c); }
            Walk(go.transform);
            foreach (GameObject g in all)
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                    if (b.awakened) Call(b, "OnDestroy");
            Transform p = go.transform.parent;
            if (p != null) p.children.Remove(go.transform); else RemoveRoot(go);
            foreach (GameObject g in all)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                StopCoroutines(g);
            }
            if (p != null && !p.destroyed) Call(p.gameObject, "OnTransformChildrenChanged");
        }
        #endregion

        #region Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Scene scene = parent != null ? parent.gameObject.scene : buildingPrefabs > 0 ? assetScene : activeScene;
            GameObject clone = CloneTree(source, scene, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
                // Only the world position is carried over in this stub; Unity's
                // instantiateInWorldSpace also keeps the original's world rotation and scale.
                if (worldPositionStays) clone.transform.position = source.transform.position;
            }
            else AddRoot(clone);
            if (at != null) { clone.transform.position = at.Value.pos; clone.transform.rotation = at.Value.rot; }
            if (clone.activeInHierarchy) Activate(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Scene scene, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform, scene)
            {
                activeSelfFlag = source.activeSelf, layer = source.layer, tag = source.tag
            };
            map[source] = go;
            map[source.transform] = go.transform;
            CopyFields(source.transform, go.transform, map, all: true);
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, scene, map);
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var stack = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) stack.Push(t);
            foreach (Type t in stack)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        internal static bool IsSerializableType(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]))
            || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System"));

        /// <summary>As Unity's serializer leaves them: no null string, list or serializable object in a serialized field.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(o) != null || !IsSerializableType(t) || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(t);
                    if (!(v is IList)) InitSerialized(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all = false)
        {
            if (from is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                if (all || IsSerializableType(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            if (to is ISerializationCallbackReceiver r2) r2.OnAfterDeserialize();
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map)
        {
            if (v == null || v is string || declared.IsPrimitive || declared.IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Events.UnityEventBase ev)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(v.GetType());
                foreach (Events.UnityAction call in ev.persistentCalls)
                    copy.persistentCalls.Add((Events.UnityAction)Delegate.CreateDelegate(typeof(Events.UnityAction), CopyValue(call.Target, typeof(Object), map), call.Method));
                return copy;
            }
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), arr.GetType().GetElementType(), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                Type et = v.GetType().GetGenericArguments()[0];
                foreach (object e in list) copy.Add(CopyValue(e, et, map));
                return copy;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object c = Activator.CreateInstance(t, true);
            CopyFields(v, c, map);
            return c;
        }

        internal static void UpgradeToRect(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform { m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            rt.owner = go; rt.parentTransform = old.parentTransform;
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children) c.parentTransform = rt;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            go.components[0] = rt;
        }
        #endregion

        #region Mouse messages
        static GameObject mouseDown;

        /// <summary>OnMouseDown / OnMouseDrag / OnMouseUp to the collider under the mouse, as Unity sends them.</summary>
        static void SendMouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Camera cam = Camera.main;
                mouseDown = null;
                if (cam != null)
                {
                    // This stub hits only 2D colliders under Camera.main and sends only
                    // OnMouseDown, OnMouseDrag and OnMouseUp. Unity also checks 3D colliders and
                    // every camera, and it sends OnMouseEnter, OnMouseOver, OnMouseExit and
                    // OnMouseUpAsButton.
                    RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, Mathf.Infinity, Physics2D.DefaultRaycastLayers);
                    mouseDown = hit.collider != null ? hit.collider.gameObject : null;
                }
                if (mouseDown != null) Call(mouseDown, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && mouseDown) Call(mouseDown, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && mouseDown)
            {
                GameObject go = mouseDown;
                mouseDown = null;
                Call(go, "OnMouseUp");
            }
        }
        #endregion

        #region Coroutines
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && c.root == routine).ToArray()) StopCoroutine(co);
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) StopCoroutine(co);
        }
        static void StopCoroutines(GameObject go)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner.gameObject, go)).ToArray()) StopCoroutine(co);
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.Ready()) Step(co);
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); StopCoroutine(co); return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.waitStart = time;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }
        #endregion
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float waitStart;
        internal bool done;

        internal bool Ready() => waitFor switch
        {
            WaitForSeconds w => Engine.time - waitStart >= w.seconds - 1e-4f,
            Coroutine c => c.done,
            AsyncOperation a => a.isDone,
            _ => true,
        };
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        internal void Complete() { isDone = true; }
    }
}
