/*
 * Request definition for the player use-item endpoint with authorization; the response adds no
 * fields.
 */
using Newtonsoft.Json;
using System.ComponentModel.Design.Serialization;
using Networking.Attributes;

[Networking.Attributes.Path("api/players/use-item")]
public class PutUseItemRequest : Networking.RequestBase<PutUseItemRequest.PutObject, PutUseItemRequest.ResponseObject>
{

    public override bool IsAuthorize => true;

    [System.Serializable]
    public class PutObject
    {
        /// <summary>
        /// The C# field Id is written under the JSON key itemId.
        /// </summary>
        [JsonProperty("itemId")]
        public int Id;
    }

    [System.Serializable]
    public class ResponseObject : Networking.ResponceObjectBase
    {

    }
}
