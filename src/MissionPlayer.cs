/*
 * Holds one player's mission progress from JSON, extending ItemDataBase. Getters give non-null
 * views that replace a missing reward id, start date or end date with a default and store it back.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class MissionPlayer : ItemDataBase
{
    public int missionPlayerId;



    public int missionId;
    public int userId;

    public string type;
    public string scope;

    public string content;
    public float completeCondition;

    public int reward;
    public float progress;
    public string status;

    public int? rewardId;
    /// <summary>
    /// On first read a null rewardId becomes 1, as in MissionData.RewardId. JsonIgnore keeps this
    /// view out of JSON.
    /// </summary>
    [JsonIgnore]
    public int RewardId
    {
        get
        {
            if (rewardId == null)
            {
                rewardId = 1;
            }
            return rewardId.Value;
        }
    }
    public bool isDaily;
    /// <summary>
    /// NullValueHandling.Ignore lets a JSON null priority be skipped, leaving 0.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int priority;

    public DateTime? startDate;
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
                // A null endDate becomes DateTime.MaxValue and is stored, so comparisons against
                // EndDate see the latest possible date.
                endDate = DateTime.MaxValue;
            }

            return endDate.Value;
        }
    }
}
