using UnityEngine;
using UnityEngine.UI;

public class CaculateCell : MonoBehaviour
{
    [SerializeField]
    private GridLayoutGroup gridLayout;
    [SerializeField]
    private RectTransform rectTransform;
    private float xCellDef = 400f;
    private float yCellDef = 280f;
    // Start is called before the first frame update
    void Start()
    {
        ResizeCell();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Four columns, each a quarter of the width minus 20, so a width of 1680 gives 400. The height
    /// stays at 280. This runs only once, at Start.
    /// </summary>
    private void ResizeCell()
    {
        float xCell = 0;
        xCell = (rectTransform.rect.width / 4) - 20;
        gridLayout.cellSize = new Vector2(xCell, yCellDef);
    }
}
