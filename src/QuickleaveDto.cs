/*
 * JSON shapes for a game result: BestResult wraps one Data record of a ride's totals, per-sample
 * series and item ids, and QuickLeaveResult adds nothing to ResultGame.
 */
using System;

[Serializable]
public class BestResult
{
    public Data data;
}

public class QuickLeaveResult : ResultGame
{
}

[Serializable]
public class Data
{
    public int id;
    public int userId;
    public int courseId;
    public int calories;
    public float mileages;
    public int time;
    public int[] speed;
    public int[] power;
    public float[] cadence;
    public float[] heartRate;
    public float[] lacticAcid;
    public float powerMax;
    public float speedMax;
    public int ranking;
    public int pwr;
    /// <summary>
    /// Nullable, so a missing or null value from JSON stays null instead of becoming 0.
    /// </summary>
    public int? itemNumber;
    public int? item1Id;
    public int? item2Id;
    public int? item3Id;
    public string createdAt;
}
