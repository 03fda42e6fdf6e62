using UnityEngine;

namespace RBLib.ExtensionMethods
{
    public static class RRUIExtension
    {
        /// <summary>True when the component exists and its GameObject is active in the hierarchy.</summary>
        public static bool IsActive(this Component component)
        {
            return component != null && component.gameObject.activeInHierarchy;
        }
    }
}
