using System;
using UnityEngine;

namespace AsyncOperationLoader
{
    /// <summary>
    /// Loads one asset at a time by path: each Load replaces the asset of the one before, whose
    /// result is then dropped. onComplete runs when the asset has loaded; a failed load is logged
    /// and leaves asset null.
    /// </summary>
    public abstract class SelectableAssetLoader<TLoader> where TLoader : SelectableAssetLoader<TLoader>
    {
        private Action unloadCurrent;
        private int generation;

        public Action onComplete;

        public UnityEngine.Object asset { get; private set; }

        public bool running { get; private set; }

        protected SelectableAssetLoader()
        {
        }

        public void Load<T>(string path) where T : UnityEngine.Object
        {
            Unload();
            var current = generation;
            var loader = PrimitiveAssetLoader<T>.Instantiate(path, true);
            unloadCurrent = loader.Unload;
            running = true;
            loader.Load(loaded =>
            {
                if (current != generation)
                {
                    return;
                }
                running = false;
                asset = loaded.asset;
                onComplete?.Invoke();
            }, exception =>
            {
                if (current != generation)
                {
                    return;
                }
                running = false;
                Debug.LogWarning(exception.Message);
            });
        }

        public void Unload()
        {
            generation++;
            unloadCurrent?.Invoke();
            unloadCurrent = null;
            running = false;
            asset = null;
        }
    }
}
