using UnityEngine;
using jp.co.galvivio.Application.RoomManagement;

public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

        // Connects once on Start, with both leading arguments null.
        RoomManager.QuickConnect(null, null, Room.GAME_ROOM);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
