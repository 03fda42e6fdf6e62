// Stand-in for UniRx: AddTo, which disposes a subscription when its GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the component's GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return disposable.AddTo(gameObjectComponent.gameObject);
        }

        /// <summary>Disposes the subscription when the GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            DestroyWatch.Add(gameObject, disposable);
            return disposable;
        }
    }

    /// <summary>
    /// The subscriptions tied to GameObjects. The player loop is polled several times a frame: a
    /// destroyed object's subscriptions are disposed before the next update runs.
    /// </summary>
    internal static class DestroyWatch
    {
        static readonly Dictionary<GameObject, List<IDisposable>> watched = new Dictionary<GameObject, List<IDisposable>>(ReferenceComparer.Instance);

        static DestroyWatch()
        {
            Engine.BeforeUpdate += Poll;
            Engine.AfterUpdate += Poll;
            Engine.AfterLateUpdate += Poll;
            Engine.Resetting += Poll;
        }

        public static void Add(GameObject gameObject, IDisposable disposable)
        {
            if (!watched.TryGetValue(gameObject, out var list)) watched[gameObject] = list = new List<IDisposable>();
            list.Add(disposable);
        }

        static void Poll()
        {
            if (watched.Count == 0) return;
            List<GameObject> dead = null;
            foreach (var go in watched.Keys)
                if (go == null) (dead ??= new List<GameObject>()).Add(go);
            if (dead == null) return;
            foreach (var go in dead)
            {
                var list = watched[go];
                watched.Remove(go);
                foreach (var d in list)
                {
                    try { d.Dispose(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        sealed class ReferenceComparer : IEqualityComparer<GameObject>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(GameObject a, GameObject b) => ReferenceEquals(a, b);
            public int GetHashCode(GameObject o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
        }
    }
}
