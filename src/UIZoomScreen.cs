/*
 * Moves a rect between two containers on each button click: the parents of ZoomOutRef and
 * ZoomInRef. After each move it calls SetBottom, SetTop, SetRight and SetLeft with 0 on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIZoomScreen : MonoBehaviour
{
    [SerializeField]
    private Button btnZoom;
    [SerializeField]
    private RectTransform ZoomObj;
    [SerializeField]
    private RectTransform ZoomOutRef;
    [SerializeField]
    private RectTransform ZoomInRef;
    [SerializeField]
    public bool isZoomOut = false;

    [SerializeField]
    private Vuplex.WebView.CanvasWebViewPrefab webView;
    private void Start()
    {
        btnZoom.onClick.AddListener(ZoomScreen);
    }

    public void ZoomScreen()
    {
        // When isZoomOut is true the rect moves under ZoomOutRef's parent, then the flag flips, so
        // clicks alternate.
        if (isZoomOut)
        {
            ZoomObj.transform.SetParent(ZoomOutRef.transform.parent);
        }
        else
        {
            ZoomObj.transform.SetParent(ZoomInRef.transform.parent);
        }
        ZoomObj.SetBottom(0);
        ZoomObj.SetTop(0);
        ZoomObj.SetRight(0);
        ZoomObj.SetLeft(0);
        isZoomOut = !isZoomOut;
    }
}
