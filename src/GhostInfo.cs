/*
 * Serializable ghost rider record; CompareTo orders by time ascending, so sorting puts the lowest
 * time first.
 */
using System;
using UnityEngine;

[Serializable]
public class GhostInfo : BaseData, IComparable<GhostInfo>
{
    public int id;
    public string name;
    public int time;
    public string iconUrl;
    public string displayName;
    public BikePlayer bikePlayer;

    public int CompareTo(GhostInfo ghost)
    {
        return time.CompareTo(ghost.time);
    }

}
