/*
 * Wires the reconnect button to start an asynchronous game-room reconnect, without waiting for it
 * to finish.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

public class DisconnectScreen : MonoBehaviour
{
    [SerializeField] private Button btnReconnect;

    private void Start()
    {
        btnReconnect.onClick.AddListener(Reconnect);
    }

    private void Update()
    {
    }

    private void Reconnect()
    {
        RoomManager.ReconnectGameRoomAsync();
    }
}
