/// <summary>
/// How DownloadImageManager keeps a downloaded image, passed among its parameters: None keeps
/// nothing, Temp keeps it until the temporary images are cleaned.
/// </summary>
public enum CacheType
{
    None,
    Temp,
}
