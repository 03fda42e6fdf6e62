/*
 * Applies the serialized sorting order to this object's Canvas each time it is enabled. Nothing
 * happens if there is no Canvas.
 */
using UnityEngine;

public class CanvasSortOrderCustom : MonoBehaviour
{
    [SerializeField] int _canvasSortOrder;

    void OnEnable()
    {
        Canvas canvas = this.gameObject.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.sortingOrder = _canvasSortOrder;
        }
    }
}
