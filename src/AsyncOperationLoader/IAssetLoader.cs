using System;

namespace AsyncOperationLoader
{
    /// <summary>
    /// Loads one asset of type T. Load reports the loader itself on success, or the exception on
    /// failure; asset holds the result until Unload.
    /// </summary>
    public interface IAssetLoader<T> where T : UnityEngine.Object
    {
        T asset { get; }

        float progress { get; }

        bool running { get; }

        void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed);

        void Unload();
    }
}
