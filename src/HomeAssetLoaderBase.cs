/// <summary>
/// The non-generic side of HomeAssetLoader&lt;T&gt;: what a holder of loaders of different asset
/// types can ask of each.
/// </summary>
public abstract class HomeAssetLoader
{
    public abstract float progress { get; }

    public abstract bool running { get; }

    public abstract void Unload();
}
