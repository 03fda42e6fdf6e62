/*
 * Holds one mission definition read from JSON. Getters give non-null views of the optional start
 * date, end date and reward id, and a static comparer orders mission arrays by size.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class MissionData
{
    public int id;
    public string type;
    public string scope;
    public string content;
    public float completeCondition;
    public int reward;
    /// <summary>
    /// On an int, NullValueHandling.Ignore makes a JSON null priority skip the field and leave it
    /// at 0 instead of failing.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int priority;
    public DateTime? startDate;
    /// <summary>
    /// JsonIgnore keeps this view out of JSON. When startDate is null the getter writes
    /// DateTime.MinValue into it, so the field is no longer null after the first read.
    /// </summary>
    [JsonIgnore]
    public DateTime StartDate
    {
        get
        {
            if (startDate == null)
            {
                startDate = DateTime.MinValue;
            }
            return startDate.Value;
        }
    }
    public DateTime? endDate;
    [JsonIgnore]
    public DateTime EndDate
    {
        get
        {
            if (endDate == null)
            {
                // A missing end date becomes DateTime.MaxValue and is stored back in endDate.
                endDate = DateTime.MaxValue;
            }

            return endDate.Value;
        }
    }
    public bool isDailyRandom;
    public int? rewardId;
    [JsonIgnore]
    public int RewardId
    {
        get
        {
            if (rewardId == null)
            {
                // A missing reward id defaults to 1, which is stored back in rewardId.
                rewardId = 1;
            }
            return rewardId.Value;
        }
    }
    public int courseId;

    /// <summary>
    /// Sorts longer arrays first and treats null as length 0. For lengths 3 and 5, 5.CompareTo(3)
    /// is positive, so the 5-element array comes first.
    /// </summary>
    public static int CompareMission(MissionData[] mission1, MissionData[] mission2)
    {
        int mission1Length = (mission1 == null) ? 0 : mission1.Length;
        int mission2Length = (mission2 == null) ? 0 : mission2.Length;

        return mission2Length.CompareTo(mission1Length);
    }
}
