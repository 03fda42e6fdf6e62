using System;

namespace Networking.v1_0.StoreInfo
{
    /// <summary>
    /// Body of the free bicycle list: {"items": [...]}.
    /// </summary>
    [Serializable]
    public class BicycleStoreResponse
    {
        public Bicycle[] items;
    }
}
