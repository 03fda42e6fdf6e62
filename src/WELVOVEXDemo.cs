/*
 * Demo screen for the voice chat flow. Login posts the credentials, keeps the returned access
 * token and then fetches the user profile. Join connects a Colyseus client to a room named from
 * the room id field and attaches a freshly instantiated voice call controller. Create posts a room
 * definition to the rooms endpoint. The M and U keys mute and unmute the local microphone through
 * the WebGL voice call support. Join reads both the token and the profile, so it depends on a
 * completed login.
 */
using System;
using System.Collections.Generic;
using Colyseus;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VoiceRoom.Schemas;
using Button = UnityEngine.UI.Button;
using Debug = UnityEngine.Debug;
using InputField = UnityEngine.UI.InputField;

public class WELVOVEXDemo : MonoBehaviour
{
    [SerializeField] private InputField _usernameInputField;
    [SerializeField] private InputField _passwordInputField;
    [SerializeField] private Text _statusText;
    [SerializeField] private Button _loginButton;
    [SerializeField] private InputField _roomIdInputField;
    [SerializeField] private Button _joinRoomButton;
    [SerializeField] private Button _createRoomButton;
    /// <summary>
    /// Together with _connecting, this makes further login clicks do nothing while a login is
    /// running or after one has succeeded.
    /// </summary>
    private bool _signedIn = false;
    private bool _connecting = false;

    /// <summary>
    /// These inspector defaults are overwritten in Start by the VoiceChatConfig values.
    /// </summary>
    [SerializeField] private string _apiUrl = "https://api.voiceroom.example";
    [SerializeField] private string _syncUrl = "wss://signal.voiceroom.example";

    private ColyseusClient _syncClient;

    private ColyseusRoom<VoiceRoomState> _room;


    UserInfo _userInfo;
    private WELVOVEXLoginResponse _loginResponse;
    private WELVOVEXVoiceCallController _voiceCallController;

    [SerializeField]
    private WELVOVEXVoiceCallController _voiceCallPrefab;

    private WELVOVEXPeerHandlerFactory _handlerFactory;

    private bool _joinedRoom;
    private bool _joiningRoom;

    private void Start()
    {
        _apiUrl = VoiceChatConfig.ApiUrl;
        _syncUrl = VoiceChatConfig.SyncUrl;
        // Prefills the fields with the values saved by the last login attempt.
        _usernameInputField.text = PlayerPrefs.GetString("username");
        _passwordInputField.text = PlayerPrefs.GetString("password");
        _loginButton.onClick.AddListener(OnLoginButtonClicked);
        _joinRoomButton.onClick.AddListener(OnJoinRoomButtonClicked);
        _createRoomButton.onClick.AddListener(OnCreateRoomButtonClicked);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            Mirabo.VoiceCall.WebGL.VoiceCallSupportWebGL.Instance.MuteSelf(true);
        }
        else if (Input.GetKeyDown(KeyCode.U))
        {
            Mirabo.VoiceCall.WebGL.VoiceCallSupportWebGL.Instance.MuteSelf(false);
        }
    }

    void OnLoginButtonClicked()
    {
        // Forget starts the async work without awaiting it, so the click handler returns at once.
        LoginAsync().Forget();
    }

    void OnJoinRoomButtonClicked()
    {
        JoinRoomAsync().Forget();
    }

    void OnCreateRoomButtonClicked()
    {
        CreateRoomAsync().Forget();
    }

    /// <summary>
    /// Valid only after a login has set _loginResponse.
    /// </summary>
    public string Authorization => "Bearer " + _loginResponse.AccessToken;

    async UniTaskVoid LoginAsync()
    {
        if (_signedIn || _connecting) return;
        _statusText.color = Color.yellow;
        _statusText.text = "Connecting";
        _connecting = true;
        try
        {
            var data = new WELVOVEXLoginRequest
            {
                Username = _usernameInputField.text.Trim(),
                Password = _passwordInputField.text.Trim()
            };
            // The credentials are saved before the request is sent, so they persist even if the
            // login then fails.
            PlayerPrefs.SetString("username", data.Username);
            PlayerPrefs.SetString("password", data.Password);
            PlayerPrefs.Save();

            var requestBody = JsonConvert.SerializeObject(data);
            Debug.Log("Login request for " + data.Username);
            // Post is called with a null string body; the raw upload handler set below then
            // supplies the JSON bytes, sent with the JSON content type.
            var request = UnityWebRequest.Post(
                _apiUrl + "/api/login",
                null as string
            );
            request.SetRequestHeader(
                "Content-Type",
                "application/json"
            );
            request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(requestBody));
            var response = await request.SendWebRequest();
            // The reply body becomes the token pair used by Authorization, JoinRoomAsync and
            // CreateRoomAsync.
            _loginResponse = JsonConvert.DeserializeObject<WELVOVEXLoginResponse>(response.downloadHandler.text);
            Debug.LogError("Login response received");
            _statusText.text = $"Login result : " + JsonConvert.SerializeObject(_loginResponse);
            _statusText.color = Color.green;


            // This is set before the profile fetch, so a failing profile request still blocks
            // further logins but leaves _userInfo unset.
            _signedIn = true;
            
            var request2 = UnityWebRequest.Get(
                _apiUrl + "/api/profile"
            );
            request2.SetRequestHeader(
                "Content-Type",
                "application/json"
            );
            request2.SetRequestHeader(
                "Authorization",
                "Bearer " + _loginResponse.AccessToken
            );
            var response2 = await request2.SendWebRequest();
            // The profile supplies the userId and nickname that are sent as join options.
            _userInfo = JsonConvert.DeserializeObject<UserInfo>(response2.downloadHandler.text);
            Debug.LogError(JsonConvert.SerializeObject(_userInfo));
        }
        catch (Exception e)
        {
            _statusText.text = e.Message;
            _statusText.color = Color.red;
        }
        finally
        {
            // Always cleared, so a failed login can be tried again.
            _connecting = false;
        }
    }

    /// <summary>
    /// Decodes the second dot-separated segment of a token into text. A token with fewer than three
    /// segments returns an empty string.
    /// </summary>
    public static string Base64Encode(string token)
    {
        string[] parts = token.Split('.');

        if (parts.Length > 2)
        {
            // Maps the base64url characters to the standard base64 alphabet so that Convert can
            // read them.
            string str = parts[1].Replace('-', '+').Replace('_', '/');

            // Fix JWT token
            int i = 4 - str.Length % 4;
            // Pads the length to a multiple of four. A 10-character segment gives i = 2 and gains
            // "=="; a 12-character segment gives i = 4 and is left unchanged.
            if (i < 4)
            {
                str += new string('=', i);
            }

            byte[] data = Convert.FromBase64String(str);
            return System.Text.Encoding.ASCII.GetString(data);
        }

        return "";
    }

    private async UniTaskVoid JoinRoomAsync()
    {
        // Without a login, a join click does nothing.
        if (_loginResponse == null)
        {
            return;
        }

        // A new client is created on every join.
        _syncClient = new ColyseusClient(_syncUrl);

        // The controller from any earlier join is destroyed before the new room is joined.
        if (_voiceCallController != null)
        {
            Destroy(_voiceCallController.gameObject);
        }

        // The room name here is built the same way as the id passed to Join, so typing 5 joins the
        // room Room-5 and sends that same name.
        var dict = new Dictionary<string, object>
        {
            { "userId", _userInfo.userId },
            { "name", _userInfo.nickname },
            {
                "roomName", "Room-" + _roomIdInputField.text
            },
            { "userToken", _loginResponse.AccessToken }
        };
        _room = await _syncClient.Join<VoiceRoomState>("Room-" + _roomIdInputField.text, dict);
        // The controller is created only after Join resolves; Attach then wires its signaling to
        // this room.
        _voiceCallController = Instantiate(_voiceCallPrefab);
        _handlerFactory = _voiceCallController.GetComponent<WELVOVEXPeerHandlerFactory>();
        await _voiceCallController.Attach(_room);
        _statusText.text = "SessionId: " + _room.SessionId;
        _statusText.color = Color.blue;
        _room.OnError += (int code, string msg) =>
        {
            _statusText.text = "Room error : " + msg;
            _statusText.color = Color.red;
        };
    }

    async UniTaskVoid CreateRoomAsync()
    {
        // int.Parse throws on a non-numeric room id, which ends the method before any request is
        // built.
        var body = new WELVOVEXCreateRoomRequest()
        {
            VisitorNumber = 10,
            Type = "voice",
            Id = int.Parse(_roomIdInputField.text)
        };
        var json = JsonConvert.SerializeObject(body);
        var request = UnityWebRequest.Post(
            VoiceChatConfig.RoomsUrl,
            null as string
        );
        request.SetRequestHeader(
            "Content-Type",
            "application/json"
        );
        request.SetRequestHeader(
            "Authorization",
            "Bearer " + _loginResponse.AccessToken
        );
        request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(json));
        var response = await request.SendWebRequest();
        // The reply is only logged; nothing in this class changes.
        Debug.LogError("CreateRoomAsync: " + response.downloadHandler.text);
    }

    /// <summary>
    /// Unhooks the login and join listeners and leaves any joined room, passing true to Leave.
    /// </summary>
    private void OnDestroy()
    {
        if (_loginButton != null)
        {
            _loginButton.onClick.RemoveListener(OnLoginButtonClicked);
        }

        if (_joinRoomButton != null)
        {
            _joinRoomButton.onClick.RemoveListener(OnJoinRoomButtonClicked);
        }

        if (_room != null)
        {
            _room.Leave(true);
        }
    }

    /// <summary>
    /// Shape of the profile reply; only userId and nickname are read in this class.
    /// </summary>
    public class UserInfo
    {
        public string tid;
        public int userId;
        public string iconUrl;
        public string username;
        public string nickname;
    }
}
