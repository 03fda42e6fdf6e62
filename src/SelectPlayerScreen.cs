/*
 * Lets the user pick a character before a game: one logo per character, with arrow keys or logo
 * clicks swapping the 3D model shown, and the choice kept in PlayerPrefs. Next is enabled when a
 * BLE device is already connected or one later reports status 2. Confirming, normally or in demo
 * mode, stores the index, sends READY to the game room and loads the Game scene.
 */
using System.Collections.Generic;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectPlayerScreen : MonoBehaviour
{
    [SerializeField] private Button btnNextScreen;
    [SerializeField] private Button btnBackScreen;
    [SerializeField] private Button btnOpenConnectDeviceScreen;
    [SerializeField] private Transform gridView;
    [SerializeField] private GameObject logoItem;
    [SerializeField] private RuntimeAnimatorController animator;

    private int playerIndex;
    private int playerNumber;
    private GameObject currentPlayer;
    private LogoItem selectedLogo;
    private List<LogoItem> logoItems;
    private bool isReady;

    void Start()
    {
        btnNextScreen.onClick.AddListener(OnClickNext);
        btnBackScreen.onClick.AddListener(OnClickBack);
        btnOpenConnectDeviceScreen.onClick.AddListener(OpenConnectDeviceScreen);
        
        // Subscribed here and removed in OnDestroy.
        BLEManager.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
        btnNextScreen.interactable = BLEManager.Instance.connectedDevices.Count > 0;
        // playerNumber must be set before ShowListLogos and ShowPlayerByIndex, and the logos must
        // exist first because ShowPlayerByIndex indexes logoItems.
        playerNumber = AssetModels.Instance.TotalCharacter;
        ShowListLogos();
        
        // Restores the last saved choice, which is 0 the first time.
        playerIndex = PlayerPrefs.GetInt("SELECTED_AVATAR", 0);
        ShowPlayerByIndex(playerIndex);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            OnBackPlayer();
        else if (Input.GetKeyDown(KeyCode.RightArrow))
            OnNextPlayer();
    }

    private void OnEnable()
    {
        SoundManager.Instance.PlayBackgroundMusic(1);
    }

    private void ShowListLogos()
    {
        logoItems = new List<LogoItem>();
        for (int i = 0; i < playerNumber; i++)
        {
            GameObject item = Instantiate(logoItem, gridView);
            LogoItem logo = item.GetComponent<LogoItem>();
            logo.SetData(i);
            logo.btnClick.onClick.AddListener(() =>
            {
                // Clicking the logo that is already selected does nothing, so the model is not
                // rebuilt.
                if (playerIndex == logo.index)
                    return;
                playerIndex = logo.index;
                ShowPlayerByIndex(playerIndex);
            });
            logoItems.Add(logo);
        }
    }

    private void ShowPlayerByIndex(int index)
    {
        if (currentPlayer != null)
        {
            Destroy(currentPlayer);
        }

        // With no characters, the old model is still removed, but nothing is instantiated or
        // selected.
        if (playerNumber == 0) return;

        GameObject player = Instantiate(AssetModels.Instance.GetCharacterAvatarAsset(index).PrefabsModel, transform);
        // A fixed scale, offset and 270-degree turn place the model under this screen's transform,
        // and its Animator gets the shared controller.
        player.transform.localScale = Vector3.one * 100;
        player.transform.localPosition = new Vector3(80, -75, -650);
        player.transform.eulerAngles = new Vector3(0, 270, 0);
        player.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;

        currentPlayer = player;
        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }

        selectedLogo = logoItems[index];
        selectedLogo.Select();
    }

    public void OnBackPlayer()
    {
        // The index is clamped at both ends. For example, with 5 characters, Next at index 4 and
        // Back at index 0 are ignored.
        if (playerIndex == 0)
            return;
        playerIndex--;
        ShowPlayerByIndex(playerIndex);
    }

    public void OnNextPlayer()
    {
        if (playerIndex == playerNumber - 1)
            return;
        playerIndex++;
        ShowPlayerByIndex(playerIndex);
    }

    private void OnClickBack()
    {
    }

    private void OnClickNext()
    {
        BLEManager.Instance.IsDemo = false;
        PlayerManager.Instance.IndexAvatarLocal = playerIndex;
        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        // Save writes the prefs at once, before the scene changes.
        PlayerPrefs.Save();

        
        // The normal path sends READY with true. The demo path sends READY with no payload and
        // leaves the button interactable.
        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString(), true);
        isReady = true;
        btnNextScreen.GetComponentInChildren<Text>().text = "Waiting...";
        btnNextScreen.interactable = false;

        SceneManager.LoadScene("Game");
    }

    private void OpenConnectDeviceScreen()
    {
        ScreenManager.Instance.OpenConnectDeviceScreen(true);
    }

    public void OnClickDemo()
    {
        BLEManager.Instance.IsDemo = true;
        
        PlayerManager.Instance.IndexAvatarLocal = playerIndex;
        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        PlayerPrefs.Save();

        RoomManager.Instance.GameRoom.Send(RoomConfig.SyncMessage.READY.ToString());
        isReady = true;
        btnNextScreen.GetComponentInChildren<Text>().text = "Waiting...";

        SceneManager.LoadScene("Game");
    }

    void OnGetConnectionStatus(string deviceName, int status)
    {
        // Only status 2 enables Next, and no status disables it again.
        if (status == 2)
            btnNextScreen.interactable = true;
    }

    void OnDestroy()
    {
        // Unity's object test skips the unsubscribe when BLEManager is already gone at teardown.
        if (BLEManager.Instance)
            BLEManager.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
    }
}
