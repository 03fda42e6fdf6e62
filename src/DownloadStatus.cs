/// <summary>The state of one URL in DownloadImageManager.</summary>
public enum DownloadStatus
{
    Notyet,
    Downloading,
    Succeeded,
    Failed,
}
