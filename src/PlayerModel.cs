/*
 * Fetches a mission summary whose body is one object with score, progress and target, each parsed
 * into its own class. Score, Progress and Target all hold the same three floats: mileages, time
 * and calories. A missing part stays null.
 */
#region SUMMARY RESULT
using System;
using Networking.Attributes;
using Newtonsoft.Json;
using Networking;

[Path("api/course-player/summary/")]
public class GetMissionSummary : Networking.RequestBase<GetMissionSummary.PostObject, GetMissionSummary.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { missionSummaryData = JsonConvert.DeserializeObject<MissionSummaryData>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public MissionSummaryData missionSummaryData;
    }
}

[Serializable]
public class MissionSummaryData
{
    /// <summary>
    /// Each part is a separate class despite having identical fields, so a value of one cannot be
    /// assigned to another without copying field by field.
    /// </summary>
    public Score score;
    public Progress progress;
    public Target target;
}

[Serializable]
public class Score
{
    public float mileages;
    public float time;
    public float calories;
}

[Serializable]
public class Progress
{
    public float mileages;
    public float time;
    public float calories;
}

[Serializable]
public class Target
{
    public float mileages;
    public float time;
    public float calories;
} 
#endregion
