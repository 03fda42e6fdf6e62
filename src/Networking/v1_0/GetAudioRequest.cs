/*
 * Fetches Domain + "api/audio" and wraps the array body in ResponceObject, since the default
 * decoding would expect a JSON object.
 */
using System;
using Networking;
using Networking.Attributes;
using Newtonsoft.Json;

namespace Networking.v1_0
{
    /// <summary>
    /// The sound settings: a top-level array of SoundAdmin.
    /// </summary>
    [Path("api/audio")]
    public class GetAudioRequest : Networking.RequestBase<GetAudioRequest.PostObject, GetAudioRequest.ResponceObject>
    {
        public override bool IsAuthorize => true;

        /// <summary>
        /// Runs only for a non-empty 2xx body; an empty one gives a ResponceObject whose sounds is
        /// null.
        /// </summary>
        public override ResponceObject DeserializeDataToResponseObject =>
            new ResponceObject()
                {sounds = JsonConvert.DeserializeObject<SoundAdmin[]>(Data)};

        [Serializable]
        public class PostObject
        {
        }

        [Serializable]
        public class ResponceObject
        {
            public SoundAdmin[] sounds;
        }
    }
}
