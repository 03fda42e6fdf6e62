using System.Collections.Generic;

/// <summary>
/// The part of RuntimeData that stands on the ride's types: the ghosts ranked on the result screen.
/// </summary>
public static partial class RuntimeData
{
    /// <summary>
    /// The ghosts of the ride, ranked on the result screen.
    /// </summary>
    public static List<GhostInfo> ghostRankingList = new List<GhostInfo>();

}
