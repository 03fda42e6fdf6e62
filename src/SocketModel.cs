/*
 * Serializable socket message shapes: likes between session ids with a long timestamp, player
 * messages with a place and an overtaken player's name, mission notices, challenge start and
 * completion, and type-and-body notifications.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class LikeData
{
    public SessionData from;
    public SessionData to;
    public long likeAt;
}

[Serializable]
public class SessionData
{
    public string sessionId;
}

[Serializable]
public class MessageData
{
    public string type;
    public jp.co.galvivio.Application.RoomManagement.Player data;
    public FamousPlace place;
    public string overTakedPlayerName;
}

[Serializable]
public class NotifyMessageData
{
    public string mission;
    public string message;
}

public class ChallengeStartData
{
    public int id;
    public int courseId;
    public string name;
    public string field;
    public int target;
    public int startTime;
    public int? endTime;
    public string calculatorMethod;
    public int? length;
    public int? point;

    public override string ToString()
    {
        // Joins the fields with underscores; a null nullable field prints as nothing, so a null
        // endTime gives two adjacent underscores.
        return $"{id}_{courseId}_{name}_{field}_{target}_{startTime}_{endTime}_{calculatorMethod}_{length}_{point}";
    }
}

[Serializable]
public class ChallengeCompleteData
{
    public int challengeId;
    public bool isSuccess;

    public override string ToString()
    {
        // Prints the id and outcome, for example 5_True.
        return $"{challengeId}_{isSuccess}";
    }
}

[Serializable]
public class Notification
{
    public string type;
    public string body;
}
