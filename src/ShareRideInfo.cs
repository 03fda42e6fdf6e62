/*
 * Holds share-ride registration state for one player. hostCoursesId starts as an empty list, so
 * callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[SerializeField]
public class ShareRideInfo
{
    public DateTime nearestTime;
    public DateTime registerAt;
    public int playerId;
    public bool isRegisted;
    public bool isHost;
    public int registedCount;
    public int hostCount;
    public List<int> hostCoursesId = new List<int>();
}
