using jp.co.galvivio.Application.RoomManagement;
using UniRx.Async;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Ends the session from the options: logout leaves the rooms, tells the server and returns to the
/// title scene. When the server can't be told (the account was just deleted, or the network is down),
/// the session still ends here.
/// </summary>
public class WELVOVEX_quit : MonoBehaviour
{
    [SerializeField] private Button btnLogout;

    private void Start()
    {
        btnLogout.onClick.AddListener(() =>
        {
            var popup = UIPopupYesNo.Open("ログアウトします。よろしいですか？", Logout);
            popup.SetTitle("ログアウト");
        });
    }

    public void Logout()
    {
        Networking.Api.Auth.Logout(LeaveRooms, error =>
        {
            Debug.LogWarning("Logout: " + error);
            LeaveRooms();
            RuntimeData.user = null;
            SceneManager.LoadScene(0);
        });
    }

    private static void LeaveRooms()
    {
        PlayerPrefs.SetInt("AutoLogin", 0);
        PlayerPrefs.Save();
        RoomManager.LeaveWorld().Forget();
    }
}
