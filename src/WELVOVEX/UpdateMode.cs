namespace WELVOVEX
{
    /// <summary>
    /// What AppVersionInfo asks of the client, sent as a number: nothing, a new build from the
    /// store, a download of the asset bundles, or the version step of the title screen.
    /// </summary>
    public enum UpdateMode
    {
        None = 0,
        Store = 1,
        Assset = 2,
        Version = 3
    }
}
