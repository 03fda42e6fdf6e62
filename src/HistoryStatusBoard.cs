using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The share ride's history board: the local rider's overtakes go to the room as MESSAGE (PLAYER_OVERTAKE), and
/// the board lists what the room tells of everyone (who overtook whom, who finished), newest first, up to maxLines.
/// </summary>
public class HistoryStatusBoard : MonoBehaviour
{
    private const string PlayerFinish = "PLAYER_FINISH";

    [SerializeField] private Text history;
    [SerializeField] private int maxLines = 5;

    private readonly List<string> lines = new List<string>();

    private void Start()
    {
        SingletonMonoBehaviour<ListPlayerPanel>.Instance.OnPlayerOverTake += SendOverTake;
        RoomManager.Instance.GameRoom.onMessageReceived += OnMessage;
    }

    private void OnDestroy()
    {
        if (SingletonMonoBehaviour<ListPlayerPanel>.Instance)
        {
            SingletonMonoBehaviour<ListPlayerPanel>.Instance.OnPlayerOverTake -= SendOverTake;
        }
        if (RoomManager.Instance && RoomManager.Instance.GameRoom != null)
        {
            RoomManager.Instance.GameRoom.onMessageReceived -= OnMessage;
        }
    }

    private void SendOverTake(MessageData data)
    {
        RoomManager.Instance.GameRoom.Send("MESSAGE", data);
    }

    private void OnMessage(MessageData data)
    {
        if (data == null || data.data == null)
        {
            return;
        }
        switch (data.type)
        {
            case MessagingType.PLAYER_OVERTAKE:
                Add($"{data.data.name}が{data.overTakedPlayerName}を追い抜きました");
                break;
            case PlayerFinish:
                Add($"{data.data.name}がゴールしました");
                break;
        }
    }

    private void Add(string line)
    {
        lines.Insert(0, line);
        if (lines.Count > maxLines)
        {
            lines.RemoveAt(lines.Count - 1);
        }
        history.text = string.Join("\n", lines);
    }
}
