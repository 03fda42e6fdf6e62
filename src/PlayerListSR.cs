/*
 * Serializable registration of one player in a share ride.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class PlayerListSR
{
    public int id;
    public int shareRideId;
    public int playerId;
    public DateTime registerAt;
    public bool isCanceled;

    /// <summary>
    /// Declared without override, so calls through object references skip this method.
    /// </summary>
    public string ToString()
    {
        return $"{id}, {shareRideId}, {playerId}, {registerAt.ToString()}, {isCanceled}";
    }
}
