/// <summary>
/// What DownloadImageManager does to a downloaded image, passed among its parameters. CROP takes
/// the target width and height as the next two parameters; SQUARECROP crops to the shorter edge;
/// ASYNC_LOADING does the resampling of a crop on a worker thread.
/// </summary>
public enum ImageAction
{
    CROP,
    SQUARECROP,
    ASYNC_LOADING,
}
