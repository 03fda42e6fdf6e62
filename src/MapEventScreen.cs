using System.Collections;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The event and race screens (ScreenManager's eventScreen and raceScreen). NotificationDetection
/// shows one when the user joins an event or a race and connects to its game room; once the room is
/// ready this screen goes on to the ride scene, as the training and share-ride screens do.
/// </summary>
public class MapEventScreen : MonoBehaviour
{
    // The mode this screen rides in: event 2, race 3.
    [SerializeField] private int mode;

    private void OnEnable()
    {
        RoomManager.OnGameRoomReady += OnGameRoomReady;
    }

    private void OnDisable()
    {
        RoomManager.OnGameRoomReady -= OnGameRoomReady;
    }

    private void OnGameRoomReady()
    {
        // A screen left open underneath answers no other mode: the other screens join their own
        // rides, and only one of the event and race screens goes on.
        if (RoomManager.mode != mode)
        {
            return;
        }

        Debug.Log("CONNECT EVENT ROOM SUCCESS!");
        StartCoroutine(JoinGame());
    }

    private IEnumerator JoinGame()
    {
        yield return new WaitForSeconds(1f);
        var playerManager = SingletonMonoBehaviour<PlayerManager>.Instance;
        var garage = RuntimeData.user.info.garage;
        playerManager.IsGhostRacingMode = false;
        playerManager.IsRacingWithNPC = false;
        playerManager.IndexAvatarLocal = garage.useAvatarId;
        playerManager.IndexBicycleLocal = garage.useBicycleId;
        playerManager.IndeHelmetLocal = garage.useHelmetId;
        playerManager.BicycleColorLocal = garage.bicycleFrameColor;
        playerManager.BikerGender = RuntimeData.user.info.gender;

        PlayerPrefs.SetInt("SELECTED_AVATAR", garage.useAvatarId);
        PlayerPrefs.SetInt("SELECTED_BICYCLE", garage.useBicycleId);
        PlayerPrefs.SetString("BICYCLE_COLOR", garage.bicycleFrameColor);
        PlayerPrefs.Save();

        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        SceneManager.LoadScene("GameScene");
    }
}
