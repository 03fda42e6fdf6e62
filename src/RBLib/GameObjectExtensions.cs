using UnityEngine;

namespace RBLib
{
    public static class GameObjectExtensions
    {
        /// <summary>True when the object exists and is active in the hierarchy.</summary>
        public static bool IsActive(this GameObject gameObject)
        {
            return gameObject != null && gameObject.activeInHierarchy;
        }
    }
}
