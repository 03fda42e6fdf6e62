/*
 * Sends the profile below as JSON to Domain + "api/register" without the Authorization header; the
 * reply carries no fields the client reads.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    [Path("api/register")]
    public class PostRegisterRequest : Networking.RequestBase<PostRegisterRequest.PostObject, PostRegisterRequest.ResponseObject>
    {
        public override bool IsAuthorize => false;

        [Serializable]
        public class PostObject
        {
            /// <summary>
            /// SetPostData serializes each field under its JsonProperty name, so renaming a C#
            /// field keeps the wire name; unset ints go out as 0 and unset strings as null.
            /// </summary>
            [JsonProperty("email")] public string Email;
            [JsonProperty("password")] public string Password;
            [JsonProperty("gender")] public int Gender;
            [JsonProperty("birthday")] public string BirthDay;
            [JsonProperty("nationalityId")] public int NationalityId;
            [JsonProperty("height")] public int Height;
            [JsonProperty("weight")] public int Weight;
            [JsonProperty("nickname")] public string Nickname;
            [JsonProperty("iconId")] public int IconId;
            [JsonProperty("iconUrl")] public string IconUrl;
            [JsonProperty("introduction")] public string Introduction;
            [JsonProperty("teamId")] public int TeamId;
            [JsonProperty("title")] public string Title;
            [JsonProperty("avatarId")] public int AvatarId;
            /// <summary>
            /// The wire name is "bicycleId" whatever the C# casing of BicycleID.
            /// </summary>
            [JsonProperty("bicycleId")] public int BicycleID;
            [JsonProperty("bicycleFrameColor")] public string BicycleFrameColor;
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
