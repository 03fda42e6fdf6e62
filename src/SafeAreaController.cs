/*
 * Fits a RectTransform to the device safe area, measured in canvas reference units.
 * SetSafeAreaSize runs at Start: it first derives the view size from the parent CanvasScaler, then
 * anchors the rect at bottom-left so its position and size equal the scaled Screen.safeArea.
 * GetSafeAreaMargin reports the gap from each safe edge to the view edge. It uses whatever view
 * size is stored, either from an earlier SetViewSize or the serialized values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// セーフエリア適応スクリプト
/// </summary>
public class SafeAreaController : MonoBehaviour
{
    public struct SafeAreaMargin
    {
        public float top;
        public float bottom;
        public float left;
        public float right;
    }

    /// <summary>
    /// セーフエリアのGameObject
    /// </summary>
    [SerializeField] private RectTransform safeArea;

    /// <summary>
    /// 調整方法を指定
    /// </summary>
    [SerializeField] private bool isLandscapeSymmetry;

    [SerializeField] private float viewWidth;

    [SerializeField] private float viewHeight;

    private CanvasScaler canvasScaler;

    private void Start()
    {
        SetSafeAreaSize();
    }

    private void SetViewSize()
    {
        // Without a CanvasScaler among the parents, the view size keeps its serialized values and
        // SetSafeAreaSize stops early.
        canvasScaler = gameObject.GetComponentInParent(typeof(CanvasScaler)) as CanvasScaler;

        if (canvasScaler == null)
        {
            return;
        }
        
        // The view starts at the reference resolution, and one axis is then refit to the screen
        // aspect. A match of exactly 1 keeps the height: 1080 high on a 2400x1080 screen gives a
        // width of 2400. Any other match value keeps the width.
        viewWidth = canvasScaler.referenceResolution.x;
        viewHeight = canvasScaler.referenceResolution.y;

        // キャンバススケーラーの設定によってはアス比調整が必要
        if (canvasScaler.matchWidthOrHeight == 1f)
        {
            // 縦長
            viewWidth = viewHeight * Screen.width / Screen.height;
        }
        else
        {
            // 横長
            viewHeight = viewWidth * Screen.height / Screen.width;
        }
    }

    // セーフエリアの適用サイズ調整
    public void SetSafeAreaSize()
    {
        SetViewSize();

        if (safeArea == null || canvasScaler == null)
        {
            return;
        }
        
        //角度初期化
        safeArea.localRotation = Quaternion.identity;

        //サイズ初期化
        safeArea.localScale = Vector3.one;

        //アンカー位置を設定
        safeArea.anchorMin = Vector2.zero;
        safeArea.anchorMax = Vector2.zero;
        // With anchors and pivot at the bottom-left corner, anchoredPosition is the area's
        // lower-left point and sizeDelta is its full size.
        safeArea.pivot = Vector2.zero;

        //セーフエリアのサイズを適応
        Rect area = GetSafeArea();
        safeArea.anchoredPosition = new Vector2(area.x, area.y);
        safeArea.sizeDelta = new Vector2(area.width, area.height);
    }

    public SafeAreaMargin GetSafeAreaMargin()
    {
        Rect safeArea = GetSafeArea();

        return new SafeAreaMargin
        {
            left = safeArea.x,
            bottom = safeArea.y,
            right = viewWidth - (safeArea.x + safeArea.width),
            top = viewHeight - (safeArea.y + safeArea.height),
        };
    }

    /// <summary>
    /// 線対称シミュレーションによるセーフエリア取得
    /// </summary>
    public Rect GetSafeArea()
    {
        Rect rect = Screen.safeArea;
        float scaleWidth = Screen.width;
        float scaleHeight = Screen.height;

        // Converts screen pixels to view units on each axis. On a 2400-pixel-wide screen with
        // viewWidth 1200, an inset at x 132 becomes 66.
        float posX = rect.x * (viewWidth / scaleWidth);
        float posY = rect.y * (viewHeight / scaleHeight);
        float safeWidth = rect.width * (viewWidth / scaleWidth);
        float safeHeight = rect.height * (viewHeight / scaleHeight);

        // 横向き回転時に安全なUIの領域が両サイドに等しくなるようにする
        if (isLandscapeSymmetry && (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight))
        {
            // 最小サイズを使用し、左右対称になるよう調整
            posX = Mathf.Max(posX, viewWidth - (posX + safeWidth));
            // Uses the larger side inset on both sides. With left 66, width 1134 and right 0 in a
            // 1200 view, posX stays 66 and the width becomes 1068.
            safeWidth = viewWidth - posX * 2;
        }

        return new Rect(posX, posY, safeWidth, safeHeight);
    }
}
