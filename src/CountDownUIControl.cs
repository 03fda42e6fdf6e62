using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start countdown's picture: one number picture per second left (countSprites[n] shows n). While canAnim is
/// set each new number pops in, growing from popScale to full size.
/// </summary>
public class CountDownUIControl : MonoBehaviour
{
    [SerializeField] private Image countImage;
    [SerializeField] private Sprite[] countSprites = new Sprite[0];
    [SerializeField] private float popScale = 1.5f;
    [SerializeField] private float popSeconds = 0.3f;

    public bool canAnim;

    private float popTime;

    /// <summary>The number shown last; 0 before any.</summary>
    public float CurrentCountdownTime { get; private set; }

    public void Show(bool isShow = true)
    {
        countImage.gameObject.SetActive(isShow);
    }

    public void SetImageCount(float count)
    {
        CurrentCountdownTime = count;
        var index = Mathf.Clamp(Mathf.RoundToInt(count), 0, Mathf.Max(0, countSprites.Length - 1));
        if (countSprites.Length > 0)
        {
            countImage.sprite = countSprites[index];
        }
        popTime = 0;
        countImage.transform.localScale = canAnim ? Vector3.one * popScale : Vector3.one;
    }

    private void Update()
    {
        if (!canAnim || popTime >= popSeconds)
        {
            return;
        }
        popTime += Time.deltaTime;
        countImage.transform.localScale = Vector3.one * Mathf.Lerp(popScale, 1f, Mathf.Clamp01(popTime / popSeconds));
    }
}
