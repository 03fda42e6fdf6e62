/*
 * Typed loader that wraps a PrimitiveAssetLoader<T> built for a path, created only through
 * Instantiate. It delegates the asset, progress, running state and unloading to that inner loader.
 * Load passes this wrapper, not the inner loader, to onSuccess.
 */
using System;
using AsyncOperationLoader;

public class HomeAssetLoader<T> : HomeAssetLoader, IAssetLoader<T> where T : UnityEngine.Object
{

    private PrimitiveAssetLoader<T> m_primitiveAssetLoader;

    public static HomeAssetLoader<T> Instantiate(string path) {
        return new HomeAssetLoader<T>(path);
    }    

    private HomeAssetLoader(string path) {
        m_primitiveAssetLoader = PrimitiveAssetLoader<T>.Instantiate(path, true);
    }

    public void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed) {
        m_primitiveAssetLoader.Load((IAssetLoader<T> _) => 
        {    
            onSuccess?.Invoke(this);
        }, onFailed);
    }

    public T asset => m_primitiveAssetLoader.asset;
    public override float progress => m_primitiveAssetLoader.progress;
    public override bool running => m_primitiveAssetLoader.running;
    public override void Unload() {
        m_primitiveAssetLoader.Unload();
    }
}
