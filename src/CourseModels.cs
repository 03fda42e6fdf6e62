/*
 * Declares request types for free rides, missions, friends, mail and player search, plus the
 * records they fill. Each request pairs a route with a PostObject or PutObject body and a
 * ResponceObject. Where a DeserializeDataToResponseObject override exists, it parses the inherited
 * Data string with JsonConvert into a single field. The friend accept, deny and send requests
 * define no such override, so they only shape what is sent.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;
using UnityEngine.Serialization;

#region DATA FORMAT
/// <summary>
/// Resolution has no Serializable attribute, but Newtonsoft still fills its public fields from
/// JSON, as it does for Course.resolutions.
/// </summary>
public class Resolution
{
    public string url;
    public int size;
    public string quality;
    public bool is360Video;
}
#endregion

#region GET SHARE RIDE REGISTRATION

/// <summary>
/// registerAt is a DateTime, so Newtonsoft parses a date string such as an ISO 8601 value into it.
/// A missing key leaves it at DateTime.MinValue.
/// </summary>
public class Players
{
    public int playerId;
    public DateTime registerAt;
}

#endregion

#region Get Mission Event
[Path("api/mission-event-player/self")]
public class GetEventMissions : Networking.RequestBase<GetEventMissions.PostObject, GetEventMissions.ResponceObject>
{

    public override bool IsAuthorize => true;

    /// <summary>
    /// Event missions use the same MissionPlayer element type as login missions. An empty JSON
    /// array yields an empty array, not null.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {eventMissions = JsonConvert.DeserializeObject<MissionPlayer[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public MissionPlayer[] eventMissions;
    }
}
#endregion

#region Get Free Ride Request
[Path("api/course/freeride")]
public class GetFreeRideRequest : Networking.RequestBase<GetFreeRideRequest.PostObject, GetFreeRideRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// Free rides come back as Course records, the same type the course list requests use.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { freeRideInfos = JsonConvert.DeserializeObject<Course[]>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public Course[] freeRideInfos;
    }
}
#endregion

#region Get Free Ride Result
[Path("api/freeride-player/result")]
public class GetFreeRideResultRequest : Networking.RequestBase<GetFreeRideResultRequest.PostObject, GetFreeRideResultRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// This route returns one object, so the body is parsed as a single ResultGame and not as an
    /// array.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { result = JsonConvert.DeserializeObject<ResultGame>(Data) };

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public ResultGame result;
    }
}
#endregion

#region GET FRIEND INFO
[Path("api/friend")]
public class GetFriendInfo : Networking.RequestBase<GetFriendInfo.postObject, GetFriendInfo.ResponceObject>
{

    public override bool IsAuthorize => true;

    /// <summary>
    /// The elements are the lowercase friend class declared below, which includes a Garage.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {friends = JsonConvert.DeserializeObject<friend[]>(Data)};

    [Serializable]
    public class postObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public friend[] friends;
    }
}
#endregion

#region GET FRIEND REQUEST
/// <summary>
/// This request shares its route with SendFriendRequest, but it only reads the body as a
/// friendRequestInfo array.
/// </summary>
[Path("api/friend/request")]
public class GetFriendRequest : Networking.RequestBase<GetFriendRequest.PostObject, GetFriendRequest.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            { friendRequestInfos = JsonConvert.DeserializeObject<friendRequestInfo[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public friendRequestInfo[] friendRequestInfos;
    }
}
#endregion

#region GET FRIEND INVITE
[Path("api/friend/invite")]
public class GetFriendInvite : Networking.RequestBase<GetFriendInvite.PostObject, GetFriendInvite.ResponceObject>
{

    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {friendInviteInfos = JsonConvert.DeserializeObject<friendInviteInfo[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public friendInviteInfo[] friendInviteInfos;
    }
}
#endregion

#region PUT FREIND ACCEPT
/// <summary>
/// Sends a single id in PutObject and defines no parsing of the reply.
/// </summary>
[Path("api/friend/agree")]
public class PutFriendAccept : Networking.RequestBase<PutFriendAccept.PutObject, PutFriendAccept.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        /// <summary>
        /// JsonProperty writes the PascalCase field under the camelCase key receivedId, matching
        /// the other friend requests.
        /// </summary>
        [JsonProperty("receivedId")] public int ReceivedId;
    }

    [Serializable]
    public class ResponceObject
    {
    }
} 
#endregion

#region PUT FRIEND DENY
/// <summary>
/// Same body and reply shape as PutFriendAccept; only the route differs.
/// </summary>
[Path("api/friend/disagree")]
public class PutFriendDeny : Networking.RequestBase<PutFriendDeny.PutObject, PutFriendDeny.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PutObject
    {
        [JsonProperty("receivedId")] public int ReceivedId;
    }

    [Serializable]
    public class ResponceObject
    {
    }
} 
#endregion

#region SEND FRIEND REQUEST
[Path("api/friend/request")]
public class SendFriendRequest : Networking.RequestBase<SendFriendRequest.PostObject, SendFriendRequest.ResponceObject>
{
    public override bool IsAuthorize => true;

    [Serializable]
    public class PostObject
    {
        /// <summary>
        /// Title and content are written under the lowercase keys title and content. By default a
        /// null string is sent as JSON null.
        /// </summary>
        [JsonProperty("receivedId")] public int ReceivedId;
        [JsonProperty("title")] public string Title;
        [JsonProperty("content")] public string content;
    }

    /// <summary>
    /// Unlike the accept and deny requests, this reply type derives from ResponceObjectBase.
    /// </summary>
    [Serializable]
    public class ResponceObject : ResponceObjectBase
    {
    }
} 
#endregion

#region GET INVITE MAIL
[Path("api/mailbox/")]
public class GetInviteMail : Networking.RequestBase<GetInviteMail.PostObject, GetInviteMail.ResponceObject>
{

    public override bool IsAuthorize => true;

    /// <summary>
    /// The mailbox route with a trailing slash returns one object, which is parsed as a single
    /// inviteInfo.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {InviteInfo = JsonConvert.DeserializeObject<inviteInfo>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public inviteInfo InviteInfo;
    }
}
#endregion

#region SEARCH  ACCOUNT
[Path("api/players")]
public class SearchPlayer : Networking.RequestBase<SearchPlayer.PostObject, SearchPlayer.ResponceObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// Search results arrive as a UserInfo array. SearchPlayerID below parses a single UserInfo
    /// from a similar route that ends in a slash.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {friendsInfo = JsonConvert.DeserializeObject<UserInfo[]>(Data)};

    [Serializable]
    public class PostObject
    {
    }


    [Serializable]
    public class ResponceObject
    {
        public UserInfo[] friendsInfo;
    }
} 
#endregion

#region SEARCH ACCOUNT
[Path("api/players/")]
public class SearchPlayerID : Networking.RequestBase<SearchPlayerID.PostObject, SearchPlayerID.ResponceObject>
{
    public override bool IsAuthorize => true;

    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {friendInfo = JsonConvert.DeserializeObject<UserInfo>(Data)};

    [Serializable]
    public class PostObject
    {
    }
    [Serializable]
    public class ResponceObject
    {
        public UserInfo friendInfo;
    }
} 
#endregion

#region GET MAIL COUNT
[Path("api/mailbox/count")]
public class MailCount : Networking.RequestBase<MailCount.PostObject, MailCount.ResponceObject>
{
    public override bool IsAuthorize => true;

    /// <summary>
    /// The body is a bare JSON number, so a body of 3 gives mailCount 3. A non-numeric or null body
    /// makes JsonConvert throw, since int cannot hold it.
    /// </summary>
    public override ResponceObject DeserializeDataToResponseObject =>
        new ResponceObject()
            {mailCount = JsonConvert.DeserializeObject<int>(Data)};

    [Serializable]
    public class PostObject
    {
    }

    [Serializable]
    public class ResponceObject
    {
        public int mailCount;
    }
} 
#endregion

#region DATA FORMAT
/// <summary>
/// friend carries a Garage and an introduction, while userInfo below has most of the same profile
/// fields without either of them.
/// </summary>
[Serializable]
public class friend
{
    public int userId;
    public string nickname;
    public int iconId;
    public int gender;
    public string birthdday;
    public int nationalityId;
    public int height;
    public int weight;
    public int rankId;
    public int teamId;
    public string introduction;
    public Garage garage;
}

/// <summary>
/// friendInviteInfo and friendRequestInfo have identical fields but are separate types, so one
/// cannot be passed where the other is expected.
/// </summary>
[Serializable]
public class friendInviteInfo
{
    public int id;
    public int userId;
    public int receivedId;
    public int status;
    public int mailId;
    public string createdDate;
    public userInfo user;
}

[Serializable]
public class friendRequestInfo
{
    public int id;
    public int userId;
    public int receivedId;
    public int status;
    public int mailId;
    public string createdDate;
    public userInfo user;
}

[Serializable]
public class userInfo
{
    public int userId;
    public string nickname;
    public int iconId;
    public int gender;
    public string birthday;
    public int nationalityId;
    public int height;
    public int weight;
    public int rankId;
    public int teamId;

}

/// <summary>
/// All count and status fields are plain ints, so a missing key reads as 0 rather than null.
/// </summary>
[Serializable]
public class inviteInfo
{
    public int id;
    public int userId;
    public int mailId;
    public string senderName;
    public int senderIconId;
    public string title;
    public string content;
    public int status;
    public string emailDate;
    public int point;
    public int pointNumber;
    public int pointReceipStatus;
}
#endregion
