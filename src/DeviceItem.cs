/*
 * A scroll-list row for a Bluetooth device. SetData maps the raw device name to a display name and
 * category, lays out the labels, and shows the stored connection status. Clicking toggles the
 * connection through BLEManager, and the data's isConnected int is updated in step. Other code
 * calls UpdateStatus to raise a flag. Update then reads the current status, and when it sees a
 * change from Connecting to Connected, it shows the success overlay, calls
 * ConnectDeviceScreen.Show, and sets IsConnnectedProperty to true.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeviceItem : UIScrollItemBase
{
    [SerializeField] private UnityEngine.UI.Image connectButtonBG;
    [SerializeField] public Text text;
    [SerializeField] public Text textAddress;
    [SerializeField] public Text textCategory;
    [SerializeField] private GameObject imgConnectedStroke;
    [SerializeField] private Text txtConnectionStatus;
    [SerializeField] ConnectDeviceScreen _connectDeviceScreen;
    /// <summary>
    /// The last status this row saw, compared in Update to catch the change from Connecting to
    /// Connected.
    /// </summary>
    private int oldStatus;

    /// <summary>
    /// Set by UpdateStatus and cleared in Update only once CurrentData is present, so a request
    /// made before data arrives is kept.
    /// </summary>
    public bool isUpdateStatus;
    
    UIPopupOverlayFull uIPopupOverlayFull;

    private IReactiveProperty<bool> _isConnnectedProperty;

    public IReadOnlyReactiveProperty<bool> IsConnnectedProperty
    {
        get { return _isConnnectedProperty; }
    }


    protected override void Start()
    {
        base.Start();
    }

    public override void SetData(ItemDataBase data, int index)
    {
        // Rows are reused, so any previous reactive property is disposed and a new one created,
        // and subscribers of an old row data do not get the new device's connection events.
        base.SetData(data, index);
        if (_isConnnectedProperty != null)
        {
            Debug.LogError("Dispose scan SetData");
            (IsConnnectedProperty as System.IDisposable).Dispose();
        }
            

        _isConnnectedProperty = new ReactiveProperty<bool>();
        if (btnClick)
        {
            var deviceData = (ConnectedDeviceData) data;

            string name = deviceData.deviceName;
            // The generic category is used unless it reads "Generic Unknown", in which case the
            // plain Category is used.
            string category = deviceData.GenericCategory != "Generic Unknown"
                ? deviceData.GenericCategory
                : deviceData.Category;
            
            // Example: any name starting with "FIT-BK" shows as "ZBX1025". The AFB cases keep
            // their raw name but force the category to "Fitness Machine".
            if (deviceData.deviceName.StartsWith("FIT-BK"))
            {
                name = "ZBX1025";
            }
            else
            {
                switch (deviceData.deviceName)
                {
                    case "FIT-5A71":
                        name = "AFB2223AG";
                        break;
                    case "FIT-EC31":
                        name = "AFB2223AK";
                        break;
                    case "AFB2223":
                    case "AFB6319":
                    case "AFB6119":
                    case "AFB6223":
                        category = "Fitness Machine";
                        break;
                }
            }

            this.text.text = name;
            textAddress.text = deviceData.deviceAddress;
            textCategory.text = category;

            // With no category the name and address sit at y 22 and -27; with one they move down
            // to y 10 and -38 to make room.
            if (string.IsNullOrEmpty(textCategory.text))
            {
                text.transform.localPosition = new Vector2(-494f, 22f);
                textAddress.transform.localPosition = new Vector2(-210.5f, -27f);
            }
            else
            {
                text.transform.localPosition = new Vector2(-494f, 10f);
                textAddress.transform.localPosition = new Vector2(-210.5f, -38f);
            }
            
            UpdateDeviceStatus(((ConnectedDeviceData) CurrentData).isConnected);

            _connectDeviceScreen = GetComponentInParent<ConnectDeviceScreen>();
        }
    }

    bool isReady;

    public void SetShareRideState(bool isReady)
    {
        this.isReady = isReady;
    }

    private void OnConnectButtonClick(ConnectedDeviceData deviceData)
    {
        // While ready for a share ride, set through SetShareRideState, a click only shows a notice
        // popup and the connection is left alone.
        if (isReady)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください")
                .SetTitle("シェアライド");
            return;        
        }
        switch (((ConnectedDeviceData) CurrentData).isConnected)
        {
            // When disconnected, it shows the overlay with the display name, marks the data
            // Connecting, and asks BLEManager to connect. oldStatus is set to Connecting so Update
            // can later detect success.
            case (int) ConnectionStatus.Disconnected:
                uIPopupOverlayFull = SingletonMonoBehaviour<UIPopupManager>.Instance.ShowPopup<UIPopupOverlayFull>("PopupOverlayFull", "");
                uIPopupOverlayFull.SetNameDevice(text.text);
                ((ConnectedDeviceData) CurrentData).isConnected = (int) ConnectionStatus.Connecting;
                SingletonMonoBehaviour<BLEManager>.Instance.ConnectDevice(deviceData.deviceName);
                UpdateDeviceStatus((int) ConnectionStatus.Connecting);
                oldStatus = (int) ConnectionStatus.Connecting;
                break;

            // When connected, it disconnects, marks the data Disconnected, and hides this row. A
            // click while Connecting does nothing.
            case (int) ConnectionStatus.Connected:
                Debug.LogError("DisconnectDevice");
                SingletonMonoBehaviour<BLEManager>.Instance.DisconnectDevice(deviceData.deviceName);
                ((ConnectedDeviceData) CurrentData).isConnected = (int) ConnectionStatus.Disconnected;
                UpdateDeviceStatus((int) ConnectionStatus.Disconnected);
                gameObject.SetActive(false);
                
                break;
        }
    }

    public void OnConnectButtonClick()
    {
        OnConnectButtonClick((ConnectedDeviceData) CurrentData);
    }

    /// <summary>
    /// Disconnects only if the data is currently Connected. Unlike the click path, the row stays
    /// visible.
    /// </summary>
    public void Disconnect()
    {
        if (CurrentData is ConnectedDeviceData data && data.isConnected == (int) ConnectionStatus.Connected)
        {
            SingletonMonoBehaviour<BLEManager>.Instance.DisconnectDevice(data.deviceName);
            data.isConnected = (int) ConnectionStatus.Disconnected;
            UpdateDeviceStatus((int) ConnectionStatus.Disconnected);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (isUpdateStatus)
        {
            if (CurrentData != null)
            {
                isUpdateStatus = false;
                // Success is reported only on the change from Connecting to Connected, so a row
                // that was already connected does not show the popup again.
                if (oldStatus == (int) ConnectionStatus.Connecting &&
                    ((ConnectedDeviceData) CurrentData).isConnected == (int) ConnectionStatus.Connected)
                {
                    if (uIPopupOverlayFull)
                    {
                        uIPopupOverlayFull.ActiveConnectSuccess();
                    }
                    _connectDeviceScreen.Show(text.text);
                    _isConnnectedProperty.Value = true;
                }

                UpdateDeviceStatus(((ConnectedDeviceData) CurrentData).isConnected);
                oldStatus = ((ConnectedDeviceData) CurrentData).isConnected;
            }
        }
    }
    
    public void UpdateStatus()
    {
        isUpdateStatus = true;
    }

    /// <summary>
    /// The label text, a red or black color, and the stroke image are set for Connected,
    /// Disconnected, and Connecting. Any other value leaves them unchanged.
    /// </summary>
    public void UpdateDeviceStatus(int status)
    {
        if (status == (int) ConnectionStatus.Connected)
        {
            txtConnectionStatus.text = "接続済";
            txtConnectionStatus.color = OnlineMapsUtils.HexToColor("FF0000");
            imgConnectedStroke.SetActive(true);
        }
        else if (status == (int) ConnectionStatus.Disconnected)
        {
            txtConnectionStatus.text = "接続";
            txtConnectionStatus.color = Color.black;
            imgConnectedStroke.SetActive(false);
        }
        else if (status == (int) ConnectionStatus.Connecting)
        {
            txtConnectionStatus.text = "接続中";
            txtConnectionStatus.color = OnlineMapsUtils.HexToColor("FF0000");
            imgConnectedStroke.SetActive(true);
        }
    }
}
