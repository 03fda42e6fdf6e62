using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The notice canvas of the start: DisplayNotiContent shows the notice that the ride is about to start,
/// HideNotiContent takes it away when the ride starts.
/// </summary>
public class NotiCanvasManager : MonoBehaviour
{
    private const string StartNotice = "まもなくライドがスタートします";

    [SerializeField] private GameObject notiContent;
    [SerializeField] private Text notiText;

    public void DisplayNotiContent()
    {
        notiText.text = StartNotice;
        notiContent.SetActive(true);
    }

    public void HideNotiContent()
    {
        notiContent.SetActive(false);
    }
}
