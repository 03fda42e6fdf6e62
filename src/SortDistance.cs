using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders rider rows by how near they ride to the local rider: the smallest gap in distance first. Without a local
/// rider the leaders come first.
/// </summary>
public class SortDistance : IComparer<PlayerItem>
{
    public int Compare(PlayerItem x, PlayerItem y)
    {
        var local = SingletonMonoBehaviour<ListPlayerPanel>.Instance != null ? SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer : null;
        if (local == null || local.player == null)
        {
            return y.player.distance.CompareTo(x.player.distance);
        }
        return Mathf.Abs(x.player.distance - local.player.distance).CompareTo(Mathf.Abs(y.player.distance - local.player.distance));
    }
}
