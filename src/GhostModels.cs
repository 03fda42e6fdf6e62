/*
 * Fetches ghost entries. The body is an envelope with total and data, parsed as GhostResponeData,
 * and only its data array reaches ResponceObject.result, so total is dropped.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

#region GET GHOST
[Path("api/ghost")]
public class GetGhostRequest : Networking.RequestBase<GetGhostRequest.PostObject, GetGhostRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {result = JsonConvert.DeserializeObject<GhostResponeData>(Data).data};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public GhostInfo[] result;      
    }


    [Serializable]
    public class BestResult
    {
        public ResultGame data;
    }
}

/// <summary>
/// total is taken as sent and is not checked against the length of data.
/// </summary>
[Serializable]
public class GhostResponeData
{
    public int total;
    public GhostInfo[] data;
} 
#endregion
