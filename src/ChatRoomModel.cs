/*
 * Serializable chat payloads: a message tied to an announcer and sender, and a cut-in pairing an
 * image string with text.
 */
using System;
using jp.co.galvivio.Application.RoomManagement;

[Serializable]
public class Likechat
{
    public int id;
    public int announcerId;
    public string announcerName;
    public int messageId;
    public string messageText;
    public string sender;
    public string sendDate;
}

[Serializable]
public class CutIn
{
    public string image;
    public string msg;
}
