/*
 * Defines the authorized request for api/mission-player/self and reads its JSON array body into
 * MissionPlayer records in playerMissions.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using System;

[Path("api/mission-player/self")]
public class GetUserMissions : RequestBase<GetUserMissions.PostObject, GetUserMissions.ResponceObject>
{
    [System.Serializable]
    public class PostObject
    {

    }

    public override bool IsAuthorize => true;
    [System.Serializable]
    public class ResponceObject
    {
       public MissionPlayer[] playerMissions;
    }
      public override ResponceObject DeserializeDataToResponseObject
    {
        get
        {
            var responceObject = new ResponceObject();
            // A null startDate, endDate or rewardId in a record stays null until MissionPlayer's
            // StartDate, EndDate or RewardId getter fills in a default.
            responceObject.playerMissions =
                JsonConvert.DeserializeObject<MissionPlayer[]>(Data);
            return responceObject;
        }

    }
}
