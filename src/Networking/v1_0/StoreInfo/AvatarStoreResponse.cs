using System;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Body of the free avatar list: {"items": [...]}.
    /// </summary>
    [Serializable]
    public class AvatarStoreResponse
    {
        public Avatar[] items;
    }
}
