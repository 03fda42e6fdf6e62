/*
 * Defines the authorized request that sends profile changes to api/profile and reads the updated
 * profile back as a UserInfo.
 */
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

[Path("api/profile")]
public class PutUserInfoRequest : RequestBase<PutUserInfoRequest.PutObject, PutUserInfoRequest.ResponceObject>
{
    /// <summary>
    /// Each JsonProperty maps a PascalCase field to the camelCase key that is sent, so IconURL goes
    /// out as iconUrl. Renaming a field does not change its key.
    /// </summary>
    [System.Serializable]
    public class PutObject
    {
        [JsonProperty("iconId")]
        public int IconId;
        [JsonProperty("iconUrl")]
        public string IconURL;
        [JsonProperty("nickname")]
        public string Nickname;
        [JsonProperty("title")]
        public string Title;
        [JsonProperty("gender")]
        public int Gender;
        /// <summary>
        /// Birthday is sent as a string, and nothing here checks its format.
        /// </summary>
        [JsonProperty("birthday")]
        public string Birthday;
        [JsonProperty("nationalityId")]
        public int NationalityId;
        [JsonProperty("height")]
        public int Height;
        /// <summary>
        /// Weight is the only fractional field, while Height is an int, matching the types of
        /// height and weight in UserInfo.
        /// </summary>
        [JsonProperty("weight")]
        public float Weight;
        [JsonProperty("introduction")]
        public string Introduction;
    }

    public override bool IsAuthorize => true;

    [System.Serializable]
    public class ResponceObject
    {
        public UserInfo userInfo;
    }

    public override ResponceObject DeserializeDataToResponseObject
    {
        get
        { 
            var responceObject = new ResponceObject();
            // The response is parsed as a whole UserInfo, the same shape GetUserInfoRequest reads.
            responceObject.userInfo = JsonConvert.DeserializeObject<UserInfo>(Data);
            return responceObject;
        }
    }
}
