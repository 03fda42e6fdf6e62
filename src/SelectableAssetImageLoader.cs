/// <summary>
/// Loads a sprite (or any asset) by path for a list cell or image; see SelectableAssetLoader.
/// </summary>
public class SelectableAssetImageLoader : AssetImageLoaderBase
{
}
