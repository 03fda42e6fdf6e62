/*
 * Fetches challenges. The body is one JSON object with total and data, and it is kept whole as
 * ListChallenges rather than unwrapped into an array, so callers read challenges.data.
 */
using System;
using System.Collections.Generic;
using Networking.Attributes;
using Networking;
using Newtonsoft.Json;
using UnityEngine;

#region GET LIST CHALLENGE
[Path("api/challenge/")]
public class GetListChallenge : Networking.RequestBase<GetListChallenge.PostObject, GetListChallenge.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {challenges = JsonConvert.DeserializeObject<ListChallenges>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public ListChallenges challenges;
    }
} 

/// <summary>
/// total is taken as sent and is not checked against data.Length.
/// </summary>
public class ListChallenges
{
    public int total;
    public Challenges[] data;
}
#endregion

[SerializeField]
public class Challenges
{
    public int courseId;
    public string name;
    public string field;
    public int target;
    public int startTime;
    public int? endTime;
    public string calculatorMethod;
    public int length;
    public bool success;
    public bool complete;
    public bool isStart;
    public float realTimeFromStart;
    /// <summary>
    /// listSpeed stays null unless the JSON or a caller supplies a list, because nothing here
    /// creates it.
    /// </summary>
    public List<float> listSpeed;
}
