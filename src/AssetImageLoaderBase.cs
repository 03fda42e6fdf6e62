/// <summary>
/// Base of the loaders that bring in the sprites shown by list cells and images.
/// </summary>
public abstract class AssetImageLoaderBase : UIImageAssetLoader
{
}
