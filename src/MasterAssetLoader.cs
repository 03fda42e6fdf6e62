/*
 * Groups master-table loaders into a tree. Each one-table loader fetches the bytes of its file and
 * reads them as a FlatBuffers root into its container. The multi-table loaders hold their tables'
 * loaders as parts and pass every call on to them, so IsLoaded, LoadAsync and Unload on a group
 * cover all its tables. The group's loads run together, and it counts as loaded only once every
 * part is.
 */
using System.Linq;
using FlatBuffers;
using MasterConverter;
using UniRx.Async;

/// <summary>
/// Loads master data. The one-table loader reads one data file into its container; the loaders with
/// two to seven tables load those tables' loaders together.
/// </summary>
public abstract class MasterAssetLoader
{
    /// <summary>
    /// The parts passed to the constructor. The one-table loader calls this constructor with no
    /// arguments, so its array is empty rather than null, and it overrides all three members that
    /// read it.
    /// </summary>
    readonly MasterAssetLoader[] m_parts;

    protected MasterAssetLoader(params MasterAssetLoader[] parts)
    {
        m_parts = parts;
    }

    /// <summary>
    /// Becomes false as soon as any single part has no container, for example one that failed or
    /// was unloaded.
    /// </summary>
    public virtual bool IsLoaded => m_parts.All(x => x.IsLoaded);

    /// <summary>
    /// Starts every part's load at once and completes when all of them have finished.
    /// </summary>
    public virtual UniTask LoadAsync()
    {
        return UniTask.WhenAll(m_parts.Select(x => x.LoadAsync()).ToArray());
    }

    /// <summary>
    /// Each part drops its container, so IsLoaded is false for the group afterwards.
    /// </summary>
    public virtual void Unload()
    {
        foreach (var part in m_parts)
        {
            part.Unload();
        }
    }
}

/// <summary>
/// T is the container type whose GetRoot reads the FlatBuffers bytes; a subclass only supplies
/// where those bytes come from.
/// </summary>
public abstract class MasterAssetLoader<T> : MasterAssetLoader where T : class, IMasterContainer<T>, new()
{
    /// <summary>
    /// Null until loaded, and again after Unload.
    /// </summary>
    public T Container { get; private set; }

    /// <summary>
    /// A load still waiting for its bytes counts as not loaded.
    /// </summary>
    public override bool IsLoaded => Container != null;

    /// <summary>
    /// Reads the file again on every call, so a load after a catalog update picks up the new data.
    /// </summary>
    public override async UniTask LoadAsync()
    {
        // Container is assigned only after the bytes arrive, so it keeps the previous table until
        // then, and a failed load leaves it as it was.
        var bytes = await LoadBytesAsync();
        // The fresh instance only serves to call GetRoot, which returns the container read from
        // the buffer.
        Container = new T().GetRoot(new ByteBuffer(bytes));
    }

    /// <summary>
    /// Only drops the reference; calling LoadAsync again reads the file anew.
    /// </summary>
    public override void Unload()
    {
        Container = null;
    }

    /// <summary>
    /// Must complete with the bytes of the whole data file.
    /// </summary>
    protected abstract UniTask<byte[]> LoadBytesAsync();
}

/// <summary>
/// The two- to seven-table loaders add nothing but typed constructors, so each slot takes the
/// loader of its own container type. For example, a loader built from loaderA and loaderB loads
/// tables A and B together and is loaded once both containers are set.
/// </summary>
public class MasterAssetLoader<T1, T2> : MasterAssetLoader
    where T1 : class, IMasterContainer<T1>, new()
    where T2 : class, IMasterContainer<T2>, new()
{
    public MasterAssetLoader(MasterAssetLoader<T1> loader1, MasterAssetLoader<T2> loader2)
        : base(loader1, loader2)
    {
    }
}

public class MasterAssetLoader<T1, T2, T3> : MasterAssetLoader
    where T1 : class, IMasterContainer<T1>, new()
    where T2 : class, IMasterContainer<T2>, new()
    where T3 : class, IMasterContainer<T3>, new()
{
    public MasterAssetLoader(MasterAssetLoader<T1> loader1, MasterAssetLoader<T2> loader2, MasterAssetLoader<T3> loader3)
        : base(loader1, loader2, loader3)
    {
    }
}

public class MasterAssetLoader<T1, T2, T3, T4> : MasterAssetLoader
    where T1 : class, IMasterContainer<T1>, new()
    where T2 : class, IMasterContainer<T2>, new()
    where T3 : class, IMasterContainer<T3>, new()
    where T4 : class, IMasterContainer<T4>, new()
{
    public MasterAssetLoader(MasterAssetLoader<T1> loader1, MasterAssetLoader<T2> loader2, MasterAssetLoader<T3> loader3,
        MasterAssetLoader<T4> loader4)
        : base(loader1, loader2, loader3, loader4)
    {
    }
}

public class MasterAssetLoader<T1, T2, T3, T4, T5> : MasterAssetLoader
    where T1 : class, IMasterContainer<T1>, new()
    where T2 : class, IMasterContainer<T2>, new()
    where T3 : class, IMasterContainer<T3>, new()
    where T4 : class, IMasterContainer<T4>, new()
    where T5 : class, IMasterContainer<T5>, new()
{
    public MasterAssetLoader(MasterAssetLoader<T1> loader1, MasterAssetLoader<T2> loader2, MasterAssetLoader<T3> loader3,
        MasterAssetLoader<T4> loader4, MasterAssetLoader<T5> loader5)
        : base(loader1, loader2, loader3, loader4, loader5)
    {
    }
}

public class MasterAssetLoader<T1, T2, T3, T4, T5, T6> : MasterAssetLoader
    where T1 : class, IMasterContainer<T1>, new()
    where T2 : class, IMasterContainer<T2>, new()
    where T3 : class, IMasterContainer<T3>, new()
    where T4 : class, IMasterContainer<T4>, new()
    where T5 : class, IMasterContainer<T5>, new()
    where T6 : class, IMasterContainer<T6>, new()
{
    public MasterAssetLoader(MasterAssetLoader<T1> loader1, MasterAssetLoader<T2> loader2, MasterAssetLoader<T3> loader3,
        MasterAssetLoader<T4> loader4, MasterAssetLoader<T5> loader5, MasterAssetLoader<T6> loader6)
        : base(loader1, loader2, loader3, loader4, loader5, loader6)
    {
    }
}

public class MasterAssetLoader<T1, T2, T3, T4, T5, T6, T7> : MasterAssetLoader
    where T1 : class, IMasterContainer<T1>, new()
    where T2 : class, IMasterContainer<T2>, new()
    where T3 : class, IMasterContainer<T3>, new()
    where T4 : class, IMasterContainer<T4>, new()
    where T5 : class, IMasterContainer<T5>, new()
    where T6 : class, IMasterContainer<T6>, new()
    where T7 : class, IMasterContainer<T7>, new()
{
    public MasterAssetLoader(MasterAssetLoader<T1> loader1, MasterAssetLoader<T2> loader2, MasterAssetLoader<T3> loader3,
        MasterAssetLoader<T4> loader4, MasterAssetLoader<T5> loader5, MasterAssetLoader<T6> loader6, MasterAssetLoader<T7> loader7)
        : base(loader1, loader2, loader3, loader4, loader5, loader6, loader7)
    {
    }
}
