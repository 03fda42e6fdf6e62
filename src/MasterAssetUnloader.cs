/*
 * Frees the master tables of every loader the injector holds. Unload does it at once; Dispose does
 * it only under the OnDispose policy, so a Manual unloader keeps the tables until Unload is
 * called.
 */
using System;
using WELVOVEX;
using Zenject;

/// <summary>
/// Frees the loaded master tables, now or when it is disposed, as its policy says.
/// </summary>
public class MasterAssetUnloader : IDisposable
{
    public enum UnloadPolicy
    {
        Manual,
        OnDispose,
    }

    public class Factory : PlaceholderFactory<UnloadPolicy, MasterAssetUnloader>
    {
    }

    readonly UnloadPolicy m_policy;
    readonly IMasterLoaderInjector m_masterLoaderInjector;

    public MasterAssetUnloader(UnloadPolicy policy, IMasterLoaderInjector masterLoaderInjector)
    {
        m_policy = policy;
        m_masterLoaderInjector = masterLoaderInjector;
    }

    public void Unload()
    {
        // Nothing records a finished unload, so a second call, or Dispose after Unload, unloads
        // each loader again.
        foreach (var loader in m_masterLoaderInjector.InjectedLoaders)
        {
            loader.Unload();
        }
    }

    public void Dispose()
    {
        if (m_policy == UnloadPolicy.OnDispose)
        {
            Unload();
        }
    }
}
