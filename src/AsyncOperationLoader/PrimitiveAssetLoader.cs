using System;
using System.Collections.Generic;
using UnityEngine;

namespace AsyncOperationLoader
{
    /// <summary>
    /// Loads one asset from Resources by path. With useCache, a loaded asset is kept by type and
    /// path, so later loaders of the same asset get it without loading again; Unload then drops
    /// only this loader's hold on it.
    /// </summary>
    public class PrimitiveAssetLoader<T> : IAssetLoader<T> where T : UnityEngine.Object
    {
        private static readonly Dictionary<string, T> cache = new Dictionary<string, T>();

        private readonly string path;
        private readonly bool useCache;
        private ResourceRequest request;
        private int generation;

        public T asset { get; private set; }

        public float progress => asset != null ? 1f : request != null ? request.progress : 0f;

        public bool running { get; private set; }

        public static PrimitiveAssetLoader<T> Instantiate(string path, bool useCache)
        {
            return new PrimitiveAssetLoader<T>(path, useCache);
        }

        private PrimitiveAssetLoader(string path, bool useCache)
        {
            this.path = path;
            this.useCache = useCache;
        }

        public void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed)
        {
            if (useCache && cache.TryGetValue(path, out var cached) && cached != null)
            {
                asset = cached;
                onSuccess?.Invoke(this);
                return;
            }

            var current = ++generation;
            running = true;
            request = Resources.LoadAsync(path, typeof(T));
            request.completed += _ =>
            {
                // A load that was unloaded or restarted meanwhile reports nothing.
                if (current != generation)
                {
                    return;
                }
                running = false;
                var loaded = request.asset as T;
                if (loaded == null)
                {
                    onFailed?.Invoke(new Exception($"{typeof(T).Name} not found at '{path}'"));
                    return;
                }
                asset = loaded;
                if (useCache)
                {
                    cache[path] = loaded;
                }
                onSuccess?.Invoke(this);
            };
        }

        public void Unload()
        {
            generation++;
            running = false;
            request = null;
            asset = null;
        }
    }
}
