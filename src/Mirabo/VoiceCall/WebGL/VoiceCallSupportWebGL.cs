using System.Collections.Generic;

namespace Mirabo.VoiceCall.WebGL
{
    /// <summary>
    /// The call's own controls, reachable from anywhere: MuteSelf mutes or unmutes every voice this
    /// rider publishes. Publishing handlers register here while they live.
    /// </summary>
    public class VoiceCallSupportWebGL
    {
        private static VoiceCallSupportWebGL _instance;

        private readonly List<IMute> _publishers = new List<IMute>();

        public static VoiceCallSupportWebGL Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VoiceCallSupportWebGL();
                }

                return _instance;
            }
        }

        public void Register(IMute publisher)
        {
            if (!_publishers.Contains(publisher))
            {
                _publishers.Add(publisher);
            }
        }

        public void Unregister(IMute publisher)
        {
            _publishers.Remove(publisher);
        }

        public void MuteSelf(bool isMute)
        {
            foreach (var publisher in _publishers.ToArray())
            {
                publisher.IsMute = isMute;
            }
        }
    }
}
