/*
 * Fetches missions from the login self route and parses the body as a MissionPlayer array into
 * playerMissions. This is the same element type that GetEventMissions uses for its own route.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

#region Get Login Missions
[Path("api/mission-login-player/self")]
public class GetLoginMissions : Networking.RequestBase<GetLoginMissions.PostObject, GetLoginMissions.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { playerMissions = JsonConvert.DeserializeObject<MissionPlayer[]>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public MissionPlayer[] playerMissions;
    }
}
#endregion
