/*
 * Keeps two chat feeds under the same TextsBox parent: plain text messages tracked as Messsage
 * entries and live chat entries with sender avatars. Each feed is capped by MaxMessage, removing
 * its oldest entry before a new one is added, and a MaxMessage of zero or less turns the cap off.
 * Avatars are downloaded asynchronously and applied only if the entry still exists.
 */
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using RBLib;
using UnityEngine;
using UnityEngine.UI;

public class LivechatManager : MonoBehaviour
{
    [SerializeField]
    private float MaxMessage = 30;

    [SerializeField]
    private GameObject TextsBox;
    [SerializeField]
    private GameObject MessagePrefab;

    List<Messsage> messageList = new List<Messsage>();
    List<GameObject> liveMessageList = new List<GameObject>();

    public void SendMessageToChat(string text)
    {
        // At the cap of 30, the oldest message is destroyed before adding, so the count stays at
        // 30.
        if (messageList.Count >= MaxMessage && MaxMessage > 0)
        {
            Destroy(messageList[0].textObject.gameObject);
            messageList.Remove(messageList[0]);
        }

        Messsage newMessage = new Messsage
        {
            text = text
        };

        GameObject newText = Instantiate(MessagePrefab, TextsBox.transform) as GameObject;

        newMessage.textObject = newText.GetComponent<Text>();

        newMessage.textObject.text = newMessage.text;

        messageList.Add(newMessage);
    }

    public void SendLiveChat(ChatMessage m)
    {
        if (liveMessageList.Count >= MaxMessage && MaxMessage > 0)
        {
            Destroy(liveMessageList[0].gameObject);
            liveMessageList.Remove(liveMessageList[0]);
        }


        // The entry stays inactive until its text and icon are set up and it is stored in the
        // list.
        var newText = Instantiate(MessagePrefab, TextsBox.transform);
        newText.SetActive(false);
        newText.GetComponent<UIItemLiveChat>().SetupData(m.sender.name + ": " + m.content, m.sender.iconId);

        if (m.sender.iconUrl != null)
        {
            // The callback can arrive after the cap or ClearChat destroyed the entry, hence the
            // null check before setting the sprite.
            DownloadImageManager.Instance.LoadImage(m.sender.iconUrl, (imgSprite, param) =>
            {
                if (newText != null && imgSprite != null)
                    newText.GetComponentInChildren<UIItemLiveChat>().Avatar.sprite = imgSprite;
            }, new object[]
            {
                ImageAction.CROP, 140, 140, CacheType.None,
                ImageAction.ASYNC_LOADING
            });
        }
        liveMessageList.Add(newText);
        newText.SetActive(true);
    }

    /// <summary>
    /// Clears only the live chat entries; plain messages from SendMessageToChat are left in place.
    /// </summary>
    public void ClearChat()
    {
        if (liveMessageList.Count == 0)
            return;
        foreach (var item in liveMessageList)
        {
            Destroy(item.gameObject);
        }

        liveMessageList.Clear();
    }
}

[System.Serializable]
public class Messsage
{
    public string text;
    public Text textObject;
}
