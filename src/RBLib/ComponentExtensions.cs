using UnityEngine;

namespace RBLib
{
    public static class ComponentExtensions
    {
        /// <summary>Activates or deactivates the component's GameObject; a missing one is skipped.</summary>
        public static void SetActive(this Component component, bool value)
        {
            if (component != null)
            {
                component.gameObject.SetActive(value);
            }
        }
    }
}
