namespace WELVOVEX
{
	/// <summary>
	/// What the update panel offers for an AppVersionInfo: the store page for a new application, the asset
	/// download, or (set by StartScreen) a newer asset version for this build.
	/// </summary>
	public enum UpdateMode
	{
		Store,
		Assset,
		Version
	}
}
