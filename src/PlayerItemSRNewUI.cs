/*
 * Row variant that writes the name into its own text field, truncated by MyUtils.TruncateText to
 * 9, and colours that field instead of the base nickname.
 */
using UnityEngine;
using UnityEngine.UI;
using jp.co.galvivio.Application.RoomManagement;
using UniRx;
using UnityEngine.Events;
using Newtonsoft.Json;

public class PlayerItemSRNewUI : PlayerItem
{
    [SerializeField]
    private Text nicknameTxt;

    protected override void SetNamePlayer(string name)
    {
        nicknameTxt.text = MyUtils.TruncateText(name, 9, true);
    }

    protected override void SetColorNamePlayer(Color32 color)
    {
        nicknameTxt.color = color;
    }
}
