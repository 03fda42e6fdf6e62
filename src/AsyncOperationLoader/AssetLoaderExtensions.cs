using UnityEngine;

namespace AsyncOperationLoader
{
    public static class AssetLoaderExtensions
    {
        /// <summary>
        /// A step that loads with the loader and completes when the asset has loaded. A failed load
        /// is logged and leaves the step, and so its parents, waiting.
        /// </summary>
        public static SynchronizingObject ToSynchronizingObject<T>(this IAssetLoader<T> loader) where T : Object
        {
            return new SynchronizingObject(step => loader.Load(_ => step.Complete(), Debug.LogException));
        }
    }
}
