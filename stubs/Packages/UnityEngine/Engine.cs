// Stand-in for the Unity player itself (the host's part): the object registry, the lifecycle, scene
// loading through registered builders, the filling of serialized references, Instantiate, and the
// player loop of about 60 frames a second with its SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.Host
{
    internal sealed class SceneData
    {
        public string Name;
        public int BuildIndex;
        public bool Deferred;
        public bool IsPrefabs;
        public readonly int Id = ++lastId;
        public readonly List<GameObject> Roots = new List<GameObject>();
        static int lastId;
        public Scene Handle => new Scene(this);
    }

    /// <summary>Lets a component run its part once a scene is built, before anything in it wakes (the scene context's injection).</summary>
    internal interface ISceneBuiltReceiver
    {
        void OnSceneBuilt();
    }

    public static class Engine
    {
        public const int FrameRate = 60;
        const int FillDepth = 3;

        static readonly Dictionary<string, (int index, Action build)> sceneBuilders = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<int, string> sceneAtIndex = new Dictionary<int, string>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static List<Component> pending;
        static SceneData activeScene = new SceneData { Name = "", BuildIndex = -1 };
        static SceneData dontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1 };
        static readonly SceneData prefabScene = new SceneData { Name = "Prefabs", BuildIndex = -1, IsPrefabs = true };
        static SceneData buildTarget;
        static int suppress;
        static int order;
        [ThreadStatic] static int fillDepth;

        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static (string name, int index, AsyncOperation op, bool set)? pendingLoad;
        static MainThreadContext context;
        static Thread mainThread;
        static volatile bool running;

        internal static event Action BeforeUpdate;
        internal static event Action AfterUpdate;
        internal static event Action AfterLateUpdate;
        internal static event Action Resetting;

        public static bool IsRunning => running;
        public static bool IsMainThread => Thread.CurrentThread == mainThread;
        internal static int NextOrder() => Interlocked.Increment(ref order);
        internal static SceneData ActiveScene => activeScene;
        internal static SceneData DontDestroyScene => dontDestroyScene;

        // ---- registries ----

        /// <summary>A scene by name and build index; a build index holds the scene registered last at it.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            sceneBuilders[name] = (buildIndex, build);
            sceneAtIndex[buildIndex] = name;
        }
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }
        /// <summary>
        /// Registers an asset that code loads by path and that is neither a prefab nor art (a ScriptableObject, an
        /// animator controller). A path ending in '/' registers every path below it; build gets the full path.
        /// </summary>
        public static void RegisterAsset(string path, Func<string, Object> build)
        {
            assetBuilders[path] = build;
            assets.Clear();
        }
        internal static Object LoadAsset(string path)
        {
            if (assets.TryGetValue(path, out var ready) && ready != null) return ready;
            var key = assetBuilders.ContainsKey(path) ? path
                : assetBuilders.Keys.Where(k => k.EndsWith("/") && path.StartsWith(k)).OrderByDescending(k => k.Length).FirstOrDefault();
            return key == null ? null : assets[path] = assetBuilders[key](path);
        }
        static readonly Dictionary<string, Func<string, Object>> assetBuilders = new Dictionary<string, Func<string, Object>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static bool HasScene(string name) => sceneBuilders.ContainsKey(name);
        internal static string SceneName(int index) => sceneAtIndex.TryGetValue(index, out var name) ? name : null;
        internal static int SceneIndex(string name) => sceneBuilders.TryGetValue(name, out var e) ? e.index : -1;
        internal static int SceneCountInBuild => sceneBuilders.Count;

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var ready) && ready != null) return ready;
            if (!prefabBuilders.TryGetValue(path, out var build)) return null;
            var previous = buildTarget;
            var previousPending = pending;
            buildTarget = prefabScene;
            pending = new List<Component>();
            try
            {
                var root = build();
                FillPending();
                prefabs[path] = root;
                return root;
            }
            finally
            {
                buildTarget = previous;
                pending = previousPending;
            }
        }

        // ---- registry of objects ----

        internal static void Register(GameObject go)
        {
            var scene = buildTarget ?? activeScene;
            go.sceneData = scene;
            scene.Roots.Add(go);
            objects.Add(go);
        }

        internal static void Reparented(GameObject go)
        {
            var parent = go.transform.parent;
            if (parent == null)
            {
                if (!go.sceneData.Roots.Contains(go)) go.sceneData.Roots.Add(go);
            }
            else
            {
                go.sceneData.Roots.Remove(go);
                if (parent.gameObject.sceneData != go.sceneData) SetScene(go, parent.gameObject.sceneData);
            }
        }

        static void SetScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transform) SetScene(child.gameObject, scene);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.sceneData == dontDestroyScene || root.sceneData.IsPrefabs) return;
            root.sceneData.Roots.Remove(root);
            SetScene(root, dontDestroyScene);
            dontDestroyScene.Roots.Add(root);
        }

        internal static int RootIndex(GameObject go) => go.sceneData.Roots.IndexOf(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            var roots = go.sceneData.Roots;
            roots.Remove(go);
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
        }

        static bool IsLive(GameObject go) => go != null && !go.destroyed && go.sceneData != null && !go.sceneData.IsPrefabs && !go.sceneData.Deferred && suppress == 0;

        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive) =>
            objects.Where(g => !g.destroyed && !g.sceneData.IsPrefabs && (includeInactive || g.activeInHierarchy)).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return AllGameObjects(includeInactive).Cast<Object>();
            return AllGameObjects(includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)
                && (includeInactive || !(c is Behaviour b) || b.enabled)).Cast<Object>().ToList();
        }

        internal static IEnumerable<SceneData> LoadedScenes()
        {
            if (activeScene.BuildIndex >= 0 || activeScene.Roots.Count > 0) yield return activeScene;
            if (dontDestroyScene.Roots.Count > 0) yield return dontDestroyScene;
        }

        /// <summary>GameObject.Find: a name, or a path of names (a leading '/' anchors it at a root); a segment may end in [n] to take the n-th match.</summary>
        internal static GameObject FindByPath(string path, bool includeInactive)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var anchored = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            IEnumerable<GameObject> candidates = anchored
                ? LoadedScenes().SelectMany(s => s.Roots).Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
                : AllGameObjects(includeInactive);
            candidates = Match(candidates, parts[0]);
            for (var i = 1; i < parts.Length; i++)
                candidates = Match(candidates.SelectMany(g => g.transform.children.Select(t => t.gameObject)
                    .Where(c => !c.destroyed && (includeInactive || c.activeInHierarchy))), parts[i]);
            return candidates.FirstOrDefault();
        }

        static IEnumerable<GameObject> Match(IEnumerable<GameObject> list, string part)
        {
            var index = -1;
            var open = part.LastIndexOf('[');
            // Unity's GameObject.Find has no "[n]" suffix. Here a trailing "[n]" with a whole
            // number picks the n-th match counted from 0, so "Enemy[1]" gives the second object
            // named "Enemy" and "Enemy[5]" with two matches gives nothing. An object literally
            // named "a[1]" is looked up as "a", so it can't be found by its own name.
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out var n))
            {
                index = n;
                part = part.Substring(0, open);
            }
            var matches = list.Where(g => g.name == part).ToList();
            if (index < 0) return matches;
            return index < matches.Count ? new[] { matches[index] } : Array.Empty<GameObject>();
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            components.Add(c);
            var go = c.gameObject;
            if (go.sceneData.IsPrefabs || go.sceneData.Deferred || suppress > 0)
            {
                pending?.Add(c);
                return;
            }
            Fill(c, fillDepth);
            if (go.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enabledCalled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (!IsLive(go)) return;
            foreach (var g in Subtree(go).ToList())
            {
                if (g.activeInHierarchy != active) continue;
                foreach (var c in g.components.ToList())
                {
                    if (active) Wake(c);
                    else
                    {
                        Sleep(c);
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !IsLive(b.gameObject)) return;
            if (b.enabled && b.gameObject.activeInHierarchy) Wake(b);
            else if (!b.enabled) Sleep(b);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            // Destroying a prefab asset is silently ignored here, while Unity logs an error that
            // destroying assets is not permitted.
            if (obj is GameObject go && go.sceneData.IsPrefabs) return;
            destroyQueue.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // A Transform passed here tears down its whole GameObject and subtree, whereas Unity
            // refuses to destroy a Transform component and logs an error instead.
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) DestroyGameObject(t.gameObject);
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = Subtree(go).ToList();
            foreach (var g in all)
                foreach (var c in g.components.ToList())
                {
                    Sleep(c);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            foreach (var g in all)
                foreach (var c in g.components.ToList())
                    if (c.awoken && !c.destroyed)
                    {
                        c.awoken = false;
                        Call(c, "OnDestroy");
                    }
            go.transform.parent?.children.Remove(go.transform);
            go.sceneData.Roots.Remove(go);
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            components.RemoveAll(c => c.destroyed);
        }

        static void DestroyComponent(Component c)
        {
            Sleep(c);
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            c.gameObject?.components.Remove(c);
            components.Remove(c);
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                    if (m != null) break;
                }
                methods[(type, name)] = m;
                return m;
            }
        }

        static void Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                var result = m.Invoke(c, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void CallMessage(Component c, string name, object value)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- Invoke ----

        sealed class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time; public float Repeat; }

        internal static void ScheduleInvoke(MonoBehaviour mb, string method, float delay, float repeat) =>
            invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = UnityEngine.Time.time + delay, Repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(e => e.Target == mb && (method == null || e.Method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(e => e.Target == mb && (method == null || e.Method == method));

        static void RunInvokes()
        {
            foreach (var e in invokes.ToList())
            {
                if (e.Target == null) { invokes.Remove(e); continue; }
                if (e.Time > Time.time) continue;
                if (e.Repeat > 0) e.Time += e.Repeat; else invokes.Remove(e);
                CallMessage(e.Target, e.Method, null);
            }
        }

        // ---- serialized references ----

        /// <summary>Fills the still-null serialized GameObject and Component fields of a component, as a scene would have them.</summary>
        public static void Fill(Component c) => Fill(c, 0);

        static readonly HashSet<Component> filled = new HashSet<Component>();

        /// <summary>
        /// Unity leaves an unassigned serialized reference null, and its AddComponent fills
        /// nothing. Here any null public or [SerializeField] GameObject or Component field is set.
        /// For a non-Transform component type it first takes the match from the object or its
        /// parents, including inactive ones. Otherwise, when the type is concrete and, for a
        /// component, has a parameterless constructor, it makes a new child named after the field
        /// and adds the component there. That new component is filled in turn, up to three levels
        /// deep. Components of this assembly itself are never filled, and each component is filled
        /// at most once until Reset.
        /// </summary>
        static void Fill(Component c, int depth)
        {
            if (c == null || c.GetType().Assembly == typeof(Engine).Assembly || !filled.Add(c)) return;
            if (depth >= FillDepth) return;
            var saved = fillDepth;
            fillDepth = depth + 1;
            try
            {
                foreach (var f in SerializedFields(c.GetType()))
                {
                    var ft = f.FieldType;
                    if (!typeof(GameObject).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    if (!ReferenceEquals(f.GetValue(c), null)) continue;
                    object value = null;
                    if (typeof(Component).IsAssignableFrom(ft) && !typeof(Transform).IsAssignableFrom(ft))
                        value = c.gameObject.GetComponentInParent(ft, true);
                    if (value == null)
                    {
                        if (ft.IsAbstract || ft.IsInterface) continue;
                        if (typeof(Component).IsAssignableFrom(ft) && !typeof(Transform).IsAssignableFrom(ft)
                            && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                        if (ft == typeof(GameObject)) value = child;
                        else if (typeof(Transform).IsAssignableFrom(ft)) value = child.transform;
                        else
                        {
                            var added = child.AddComponent(ft);
                            Fill(added, depth + 1);
                            value = added;
                        }
                    }
                    f.SetValue(c, value);
                }
            }
            finally { fillDepth = saved; }
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (serializedFields)
            {
                if (serializedFields.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField))) list.Add(f);
                    }
                return serializedFields[type] = list.ToArray();
            }
        }

        static void FillPending()
        {
            for (var i = 0; i < pending.Count; i++) Fill(pending[i], 0);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Action<GameObject> beforeAwake)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var scene = parent != null ? parent.gameObject.sceneData : buildTarget ?? activeScene;
            var previousTarget = buildTarget;
            suppress++;
            GameObject root;
            try
            {
                buildTarget = scene;
                root = CloneTree(sourceGo, map);
                root.name = sourceGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldStays);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally
            {
                buildTarget = previousTarget;
                suppress--;
            }
            var clones = Subtree(root).SelectMany(g => g.components).ToList();
            foreach (var c in clones) filled.Add(c);
            beforeAwake?.Invoke(root);
            if (scene.Deferred || scene.IsPrefabs) pending?.AddRange(clones.Where(c => !(c is Transform)));
            else if (suppress == 0)
                foreach (var c in clones)
                    if (c.gameObject.activeInHierarchy) Wake(c);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            CopyTransform(source.transform, go.transform);
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(go);
                components.Add(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.SetParent(go.transform, false);
                CopyTransform(child, cg.transform);
            }
            return go;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; b.sizeDelta = a.sizeDelta;
            }
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var own = from.GetType().Assembly == typeof(Engine).Assembly;
            if (own)
            {
                for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(to, CloneValue(f.GetValue(from), map, 0, true));
                (to as Behaviour)?.SetEnabledSilently((from as Behaviour).enabled);
                return;
            }
            foreach (var f in SerializedFields(from.GetType()))
            {
                if (!IsSerializable(f.FieldType)) continue;
                f.SetValue(to, CloneValue(f.GetValue(from), map, 0, false));
            }
            (to as Behaviour)?.SetEnabledSilently((from as Behaviour).enabled);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth, bool shallowObjects)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return value;
                case Events.UnityEventBase e: return e.CloneEvent(map);
                case Array a:
                {
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1, shallowObjects), i);
                    return copy;
                }
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CloneValue(item, map, depth + 1, shallowObjects));
                return list;
            }
            if (shallowObjects || depth > 7 || !type.IsSerializable || typeof(Delegate).IsAssignableFrom(type)) return value;
            var clone = Activator.CreateInstance(type, true);
            foreach (var f in SerializedFields(type))
                if (IsSerializable(f.FieldType)) f.SetValue(clone, CloneValue(f.GetValue(value), map, depth + 1, false));
            return clone;
        }

        // ---- scenes ----

        internal static void RequestLoad(string name, int index, AsyncOperation op)
        {
            if (name == null) name = SceneName(index);
            if (name == null || !sceneBuilders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name ?? index.ToString()}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLoad = (name, index, op, true);
        }

        static void LoadPendingScene()
        {
            if (pendingLoad == null) return;
            var load = pendingLoad.Value;
            if (load.op != null && !load.op.allowSceneActivation) { load.op.SetProgress(0.9f); return; }
            pendingLoad = null;
            LoadSceneNow(load.name);
            load.op?.Complete();
        }

        internal static void LoadSceneNow(string name)
        {
            var (index, build) = sceneBuilders[name];
            foreach (var root in activeScene.Roots.ToList()) DestroyGameObject(root);
            activeScene = new SceneData { Name = name, BuildIndex = index, Deferred = true };
            buildTarget = activeScene;
            pending = new List<Component>();
            try
            {
                build();
                FillPending();
                foreach (var receiver in pending.OfType<ISceneBuiltReceiver>().ToList())
                {
                    try { receiver.OnSceneBuilt(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                FillPending();
            }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                buildTarget = null;
                activeScene.Deferred = false;
            }
            var woken = pending;
            pending = null;
            foreach (var c in woken)
                if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
            SceneManager.RaiseLoaded(activeScene.Handle);
        }

        /// <summary>The components created while the current scene was being built, in order: the scene context injects these.</summary>
        internal static IReadOnlyList<Component> PendingComponents => pending ?? new List<Component>();

        // ---- the player loop ----

        /// <summary>Runs the player: loads the scene at build index 0 and runs frames until Application.Quit or the end of the commands.</summary>
        public static int Run(string[] args)
        {
            TextReader input = args.Length > 0 && File.Exists(args[0]) ? new StringReader(File.ReadAllText(args[0])) : Console.In;
            return Run(input);
        }

        public static int Run(TextReader commands)
        {
            // The player has a thread of its own, as Unity's main thread is: the caller's thread (a pool thread,
            // or a test runner's) only waits, so nothing queued on it can hold the player up.
            var result = 0;
            Exception failure = null;
            var player = new Thread(() =>
            {
                try { result = RunLoop(commands); }
                catch (Exception e) { failure = e; }
            }) { Name = "player" };
            player.Start();
            player.Join();
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            return result;
        }

        static int RunLoop(TextReader commands)
        {
            Reset();
            mainThread = Thread.CurrentThread;
            var previousContext = SynchronizationContext.Current;
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            var input = new CommandInput(commands);
            running = true;
            try
            {
                Time.Begin();
                var first = SceneName(0);
                if (first == null) throw new InvalidOperationException("No scene is registered at build index 0.");
                LoadSceneNow(first);
                var frame = Stopwatch.StartNew();
                var started = false;
                while (running)
                {
                    Time.NextFrame();
                    Input.NextFrame();
                    // Commands begin once the first scene's first frame has run (its Starts), as a user's input does.
                    if (started) input.RunDue();
                    context.Drain();
                    Frame();
                    started = true;
                    var wait = 1000 / FrameRate - (int)frame.ElapsedMilliseconds;
                    if (wait > 0) Thread.Sleep(wait);
                    frame.Restart();
                }
                foreach (var c in components.ToList()) if (c.awoken) Call(c, "OnApplicationQuit");
                foreach (var s in LoadedScenes().ToList())
                    foreach (var root in s.Roots.ToList()) DestroyGameObject(root);
                PlayerPrefs.Save();
                return 0;
            }
            finally
            {
                running = false;
                input.Stop();
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        internal static void Quit() => running = false;

        static void Frame()
        {
            foreach (var c in components.ToList())
                if (!c.started && c.awoken && c is Behaviour b && b.isActiveAndEnabled)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            BeforeUpdate?.Invoke();
            // FixedUpdate runs exactly once per frame here, just before Update, at a fixed pace of
            // 60 frames a second. Unity instead runs it on its own fixed timestep, zero or several
            // times per frame.
            foreach (var c in components.ToList())
                if (c.started && c is Behaviour b && b.isActiveAndEnabled) Call(c, "FixedUpdate");
            foreach (var c in components.ToList())
                if (c.started && c is Behaviour b && b.isActiveAndEnabled) Call(c, "Update");
            RunInvokes();
            Coroutines.StepAll(false);
            context.Drain();
            AfterUpdate?.Invoke();
            foreach (var c in components.ToList())
                if (c.started && c is Behaviour b && b.isActiveAndEnabled) Call(c, "LateUpdate");
            AfterLateUpdate?.Invoke();
            Coroutines.StepAll(true);
            foreach (var (target, time) in destroyQueue.ToList())
                if (time <= Time.time)
                {
                    destroyQueue.Remove((target, time));
                    DestroyNow(target);
                }
            LoadPendingScene();
            context.Drain();
        }

        static void Reset()
        {
            foreach (var g in objects.Where(g => !g.sceneData.IsPrefabs).ToList()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            activeScene = new SceneData { Name = "", BuildIndex = -1 };
            dontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1 };
            destroyQueue.Clear();
            invokes.Clear();
            pendingLoad = null;
            filled.Clear();
            Coroutines.Clear();
            Resetting?.Invoke();
            PlayerPrefs.Reload();
        }

        /// <summary>Posts work to the main thread, to run between frames.</summary>
        public static void Post(Action action)
        {
            if (running) context.Post(_ => action(), null);
            else action();
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object)> queue = new System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                var n = queue.Count + 64;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
