/*
 * Plain data for one mail entry: sender name and icon id, title, content, status, date string and
 * point fields.
 */
using System.ComponentModel.Design.Serialization;
using UnityEngine;

public class Mail
{
    public int id;
    public int userId;
    public int mailId;
    public string senderName;	
    public int senderIconId;
    public string title;
    public string content;
    public int status;
    public string emailDate;
    public int point;
    public int pointNumber;
    public int pointReceiptStatus;
}
