using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0.Rank
{
    /// <summary>
    /// The path is a format string: the condition id fills {0}. No body.
    /// </summary>
    [Path("api/ranking-point/condition/{0}/earn-reward")]
    public class PutEarnRewardRankingPointConditionRequest : Networking.RequestBase<PutEarnRewardRankingPointConditionRequest.PutObject, PutEarnRewardRankingPointConditionRequest.ResponseObject>
    {
        public override bool IsAuthorize => true;

        [Serializable]
        public class PutObject
        {
        }

        [Serializable]
        public class ResponseObject : ResponceObjectBase
        {
        }
    }
}
