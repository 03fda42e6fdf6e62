using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// Version info for the query parameters environment, platform and (optional) assetVersion:
    /// one AppVersionInfo object. Asked before login.
    /// </summary>
    [Path("api/app-version")]
    public class GetAppVersionInfoRequest : Networking.RequestBase<GetAppVersionInfoRequest.PostObject, GetAppVersionInfoRequest.ResponceObject>
    {
        public override bool IsAuthorize => false;

        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {appVersion = JsonConvert.DeserializeObject<WELVOVEX.AppVersionInfo>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public WELVOVEX.AppVersionInfo appVersion;
        }
    }
}
