using UnityEngine;
using UnityEngine.Host;

namespace Scenes
{
    /// <summary>
    /// The voice-call prefab: the peer-handler factory and the call controller on one object. The
    /// ride scene's GameController instantiates it (its _voiceCallPrefab) when a share ride with
    /// voice chat has joined its voice room; the builder of that scene sets the field to Prefab.
    /// </summary>
    public static class VoiceCall
    {
        public const string PrefabPath = "Prefabs/VoiceCall";

        /// <summary>The prefab, registered on first use.</summary>
        public static WELVOVEXVoiceCallController Prefab
        {
            get
            {
                var prefab = Resources.Load<WELVOVEXVoiceCallController>(PrefabPath);
                if (prefab == null)
                {
                    Engine.RegisterPrefab(PrefabPath, Build);
                    prefab = Resources.Load<WELVOVEXVoiceCallController>(PrefabPath);
                }

                return prefab;
            }
        }

        private static GameObject Build()
        {
            var go = new GameObject("VoiceCall");
            go.AddComponent<WELVOVEXPeerHandlerFactory>();
            go.AddComponent<WELVOVEXVoiceCallController>();
            return go;
        }
    }
}
