// Stand-in for Zenject: MonoInstaller, and the contexts that run installers and inject: ProjectContext (once
// per run, from the prefab registered at Resources path "ProjectContext", kept DontDestroyOnLoad) and
// SceneContext (one per scene; it injects every component of its scene before anything wakes).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public virtual void InstallBindings()
        {
            throw new NotImplementedException($"{GetType().Name} does not override InstallBindings.");
        }
    }

    /// <summary>
    /// Runs its installers into its container, then starts what is bound as IInitializable, ITickable,
    /// ILateTickable and IDisposable: Initialize once, Tick and LateTick each frame, Dispose when it is destroyed.
    /// </summary>
    public abstract class Context : MonoBehaviour
    {
        /// <summary>The installers to run, in order. When empty, the MonoInstallers on this GameObject run.</summary>
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        DiContainer container;
        List<IInitializable> initializables;
        List<ITickable> tickables;
        List<ILateTickable> lateTickables;
        List<IDisposable> disposables;
        bool ticking;
        bool disposed;

        public DiContainer Container => container;

        internal void Install(DiContainer parent)
        {
            container = new DiContainer(parent);
            container.Bind<Context>().FromInstance(this);
            container.Bind(GetType()).FromInstance(this);
            var installers = Installers.Where(i => i != null).ToList();
            if (installers.Count == 0) installers = GetComponents<MonoInstaller>().ToList();
            foreach (var installer in installers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
        }

        /// <summary>Builds the NonLazy bindings and the lifecycle lists (which builds what is bound to those interfaces).</summary>
        internal void ResolveRoots()
        {
            container.ResolveNonLazy();
            initializables = container.ResolveAllLocal<IInitializable>();
            tickables = container.ResolveAllLocal<ITickable>();
            lateTickables = container.ResolveAllLocal<ILateTickable>();
            disposables = container.ResolveAllLocal<IDisposable>();
        }

        internal void StartLifecycle()
        {
            if (initializables == null || disposed) return;
            foreach (var i in initializables)
            {
                try { i.Initialize(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (tickables.Count + lateTickables.Count > 0 && !ticking)
            {
                ticking = true;
                Engine.BeforeUpdate += Tick;
                Engine.AfterUpdate += LateTick;
            }
        }

        void Tick()
        {
            if (this == null) { StopTicking(); return; }
            foreach (var t in tickables)
            {
                try { t.Tick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void LateTick()
        {
            if (this == null) { StopTicking(); return; }
            foreach (var t in lateTickables)
            {
                try { t.LateTick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void StopTicking()
        {
            if (!ticking) return;
            ticking = false;
            Engine.BeforeUpdate -= Tick;
            Engine.AfterUpdate -= LateTick;
        }

        protected virtual void OnDestroy()
        {
            StopTicking();
            if (disposed || disposables == null) return;
            disposed = true;
            for (var i = disposables.Count - 1; i >= 0; i--)
            {
                try { disposables[i].Dispose(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>
    /// The run's root context. Main registers a prefab at the Resources path "ProjectContext": a GameObject with this
    /// component and the project's MonoInstallers (named in Installers, or else those on the GameObject). It is built
    /// on first use, its installers run once, and its singletons live for the run.
    /// </summary>
    public class ProjectContext : Context
    {
        public const string ResourcePath = "ProjectContext";

        static ProjectContext instance;

        static ProjectContext()
        {
            Engine.Resetting += () =>
            {
                instance?.StopTicking();
                instance = null;
            };
        }

        public static bool HasInstance => instance != null;

        public static ProjectContext Instance
        {
            get
            {
                if (instance == null) Create();
                return instance;
            }
        }

        static void Create()
        {
            var prefab = Resources.Load<GameObject>(ResourcePath);
            if (prefab != null && prefab.GetComponent<ProjectContext>() != null)
            {
                Engine.Instantiate(prefab, null, false, root =>
                {
                    root.name = "ProjectContext";
                    Object.DontDestroyOnLoad(root);
                    Setup(root.GetComponent<ProjectContext>());
                });
            }
            else
            {
                if (prefab != null) Debug.LogError($"The prefab '{ResourcePath}' has no ProjectContext component.");
                var go = new GameObject("ProjectContext");
                Object.DontDestroyOnLoad(go);
                Setup(go.AddComponent<ProjectContext>());
            }
            instance?.StartLifecycle();
        }

        static void Setup(ProjectContext context)
        {
            instance = context;
            context.Install(null);
            context.Container.InjectGameObject(context.gameObject);
            context.ResolveRoots();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (instance == this) instance = null;
        }
    }

    /// <summary>
    /// A scene's context: the scene builder adds it and names its installers. Once the scene is built it makes a child
    /// container of the project context's, runs its installers, injects every component of the scene, builds the
    /// NonLazy bindings; Initialize runs when the scene has woken, before the first Start.
    /// </summary>
    public class SceneContext : Context, ISceneBuiltReceiver
    {
        void ISceneBuiltReceiver.OnSceneBuilt()
        {
            var sceneComponents = Engine.PendingComponents.ToList();
            Install(ProjectContext.Instance.Container);
            foreach (var c in sceneComponents)
                if (!c.destroyed && !(c is MonoInstaller)) Container.InjectLogged(c);
            ResolveRoots();
            SceneManager.sceneLoaded += OnLoaded;
        }

        void OnLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnLoaded;
            StartLifecycle();
        }

        protected override void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnLoaded;
            base.OnDestroy();
        }
    }
}
