/*
 * Fills a friend-request detail view with title, detail, and sender text. The OK button shows only
 * for requests sent to others.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailRequestFriend : MonoBehaviour
{
    [SerializeField] Text Title;
    [SerializeField] Text Detail;
    [SerializeField] Text Sender;

    [SerializeField] Button btnOK;
    [SerializeField] Button btnYes;
    [SerializeField] Button btnNo;

    public void SetupContents(string title, string detail, string sender, bool isRequestToOther)
    {
        Title.text = title;
        Detail.text = detail;
        Sender.text = sender;
        btnOK.gameObject.SetActive(isRequestToOther);
    }
    
    /// <summary>
    /// Every button is hidden on disable so the next opening starts with none showing.
    /// SetupContents turns on only OK, and Yes and No are not turned on here.
    /// </summary>
    void OnDisable()
    {
        btnNo.gameObject.SetActive(false);
        btnYes.gameObject.SetActive(false);
        btnOK.gameObject.SetActive(false);
    }
}
