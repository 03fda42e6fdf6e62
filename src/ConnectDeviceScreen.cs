/*
 * Drives the Bluetooth device-connection screen. Each time the screen is enabled, it lists the
 * already connected devices from BLEManager and starts a cancellable scan. It then appends devices
 * as BLEManager reports them. BLEManager events feed three handlers: found devices go to
 * AddDevice, the end-of-scan list goes to ShowListDevices, and status changes go to
 * OnGetConnectionStatus, which defers its UI work through a static queue that Update drains.
 * Clicking a list item starts a connection, and once that connection succeeds the running scan is
 * cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ArduinoBluetoothAPI;
using Newtonsoft.Json;
using RBLib;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static RBLib.ExtensionMethods.RRUIExtension;

public class ConnectDeviceScreen : MonoBehaviour
{
    [SerializeField] private Button btnFinishScreen;
    [SerializeField] private Button btnScan;
    [SerializeField] private UIScrollBase deviceScroll;
    [SerializeField] private GameObject emptyDevice;
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] public CustomPopupScanInfo scanInfoPopup;
    public Text namePopup;
    public Button btnOKPopup;
    public GameObject objPopup;
    public GameObject objBGBlur;
    private List<ItemDataBase> lstDeviceData;

    private DeviceItem currentDeviceItem;

    /// <summary>
    /// Token source for the running scan; null means this screen owns no scan, which OnDeviceClick
    /// uses to decide whether to start one again.
    /// </summary>
    private CancellationTokenSource _scanCts = new CancellationTokenSource();

    /// <summary>
    /// Subscription watching the clicked device's connection flag, kept so it can be disposed once
    /// the connection succeeds or the screen is disabled.
    /// </summary>
    private IDisposable _isConnnectedPropertyDisposable;

    /// <summary>
    /// While true, device clicks are ignored; it is set through JoinSRUpdateBtnState and cleared in
    /// OnDisable.
    /// </summary>
    private bool isJoinSRReady;

    private void Start()
    {
        btnFinishScreen.onClick.AddListener(OnFinish);
        btnScan.onClick.AddListener(OnClickScanDevice);
        // These subscriptions are added once and removed only in OnDestroy, so they stay attached
        // while the screen is merely disabled; ShowListDevices returns early while the screen is
        // inactive.
        BLEManager.Instance.OnGetListDevices += ShowListDevices;
        BLEManager.Instance.OnFoundDevice += AddDevice;
        BLEManager.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
        btnOKPopup.onClick.AddListener((() =>
        {
            objPopup.SetActive(false);
            objBGBlur.SetActive(false);
        }));
        deviceScroll.OnClickOneScrollItem += OnDeviceClick;
    }

    private void OnEnable()
    {
        btnScan.gameObject.SetActive(false);
        objPopup.SetActive(false);
        objBGBlur.SetActive(false);
        Scan();
    }

    private void OnClickScanDevice()
    {
        Scan();
    }

    private void Scan()
    {
        loadingIndicator.SetActive(true);
        emptyDevice.SetActive(false);
        btnScan.interactable = false;
        // Only entries whose isConnected is 2 are carried over from BLEManager.connectedDevices;
        // scanned devices are appended later by AddDevice.
        lstDeviceData = new List<ItemDataBase>();
        if (BLEManager.Instance.connectedDevices != null && BLEManager.Instance.connectedDevices.Count > 0)
        {
            foreach (var device in BLEManager.Instance.connectedDevices)
            {
                if (device.isConnected == 2)
                {
                    lstDeviceData.Add(device);
                }
            }
        }

        deviceScroll.Initialize(lstDeviceData, null);
        // Any previous scan is cancelled before the new token is made, so this screen holds at
        // most one live scan token.
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts = null;
        }

        _scanCts = new CancellationTokenSource();
        BLEManager.Instance.ScanBLE(_scanCts.Token);
    }

    public void JoinSRUpdateBtnState(bool isReady)
    {
        isJoinSRReady = isReady;
        deviceScroll.ListItems.ForEach((item) => (item as DeviceItem).SetShareRideState(isJoinSRReady));
    }

    private void OnDeviceClick(UIScrollItemBase item)
    {
        if (isJoinSRReady)
            return;

        DeviceItem deviceItem = item as DeviceItem;
        if (deviceItem != null)
        {
            Debug.LogError("OnDeviceClick: " + (deviceItem.CurrentData as ConnectedDeviceData).isConnected);
            // The choice follows isConnected: 2 calls the item's connect handler and restarts
            // scanning if none is running; 0 first disconnects every device and then connects this
            // one; 1 returns; any other value does nothing.
            if ((deviceItem.CurrentData as ConnectedDeviceData).isConnected == 2)
            {
                deviceItem.OnConnectButtonClick();
                if (_scanCts == null)
                {
                    Scan();
                }
            }
            else if ((deviceItem.CurrentData as ConnectedDeviceData).isConnected == 0)
            {
                BLEManager.Instance.DisconnectAllDevice();
                deviceItem.OnConnectButtonClick();
                // The watch is set up only while a scan runs. When IsConnnectedProperty turns
                // true, the scan is cancelled and the subscription disposes itself, so later true
                // values change nothing. AddTo also ties the subscription to this GameObject's
                // lifetime.
                if (_scanCts != null)
                {
                    _isConnnectedPropertyDisposable = deviceItem.IsConnnectedProperty.Subscribe((value) =>
                    {
                        if (value == true && _scanCts != null)
                        {
                            _scanCts.Cancel();
                            _scanCts = null;
                            if (_isConnnectedPropertyDisposable != null)
                            {
                                Debug.LogError("Dispose scan");
                                _isConnnectedPropertyDisposable.Dispose();
                                _isConnnectedPropertyDisposable = null;
                            }
                        }
                    })
                        .AddTo(this);
                }
            }
            else if ((deviceItem.CurrentData as ConnectedDeviceData).isConnected == 1)
            {
                return;
            }
        }
    }

    public void Show(string deviceName)
    {
        namePopup.text = deviceName;
        Debug.LogError("Show device connection");
        // Passing true also searches inactive children, so every button named btnClose under this
        // screen is hidden, whether or not it is currently shown.
        foreach (Button button in GetComponentsInChildren<Button>(true))
        {
            if (button.name == "btnClose")
            {
                button.gameObject.SetActive(false);
            }
        }
    }

    private void ShowListDevices(List<BluetoothDevice> devices)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        // The empty view appears only when the scan found nothing and no device is connected; the
        // popup below still appears when connected devices exist but none were found.
        emptyDevice.SetActive(devices.Count == 0 && BLEManager.Instance.connectedDevices.Count == 0);
        if (devices.Count == 0 && this.gameObject.activeInHierarchy)
        {
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "デバイスは検出されませんでした。")
                .SetTitle("デバイス設定");
        }

        loadingIndicator.SetActive(false);
        btnScan.gameObject.SetActive(true);
        btnScan.interactable = true;
    }

    private void AddDevice(BluetoothDevice device)
    {
        Debug.LogError($"AddDevice:{device.GenericCategory}, Name: {device.DeviceName}, {device.DeviceID}, {device.Appearance}, {device.Rssi}");
        ConnectedDeviceData itemData = new ConnectedDeviceData(device.DeviceName,
            device.Category, device.GenericCategory, device.DeviceAddress, 0, 0, 0, 0, 0, 0, 0);
        lstDeviceData.Add(itemData);
        deviceScroll.AddItem(itemData);
    }

    private void OnDeviceSelected(int index)
    {
    }

    public void Update()
    {
        // The queue is static, so actions queued by any instance run in whichever instance's
        // Update comes first; running them here keeps their UI changes on Unity's main thread.
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                _executionQueue.Dequeue().Invoke();
            }
        }

        if (loadingIndicator.activeSelf)
        {
            // At 720 degrees per second scaled by deltaTime, the spinner turns twice a second at
            // any frame rate; at 60 fps each frame turns 12 degrees.
            loadingIndicator.transform.Rotate(Vector3.back * 720 * Time.deltaTime);
        }
    }

    private static readonly Queue<Action> _executionQueue = new Queue<Action>();

    private void EnqueueExecution(Action action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(action);
        }
    }

    private void OnGetConnectionStatus(string deviceName, int status)
    {
        Debug.LogError($"OnGetConnectionStatus: {deviceName}, {status}");
        // The work is queued so it runs later in Update. Only the first active item whose name is
        // exactly equal is updated, both in its data and in BLEManager's connected list. Names
        // with no match change nothing.
        EnqueueExecution(() =>
        {
            foreach (var item in deviceScroll.ListItems)
            {
                if (item.IsActive())
                {
                    ConnectedDeviceData device = item.CurrentData as ConnectedDeviceData;
                    if (device.deviceName.Equals(deviceName))
                    {
                        device.isConnected = status;
                        BLEManager.Instance.AddOrRemoveConnectedDevice(device, status);
                        (item as DeviceItem).UpdateStatus();
                        break;
                    }
                }
            }
        });
    }

    public void OnFinish()
    {
        this.gameObject.SetActive(false);
    }

    public void OnClickDemo()
    {
        BLEManager.Instance.IsDemo = true;
        SceneManager.LoadScene("Game");
    }

    private void OnDisable()
    {
        if (_isConnnectedPropertyDisposable != null)
        {
            _isConnnectedPropertyDisposable.Dispose();
            _isConnnectedPropertyDisposable = null;
        }

        // StopDeviceScan is called only while this screen still owns a token; a scan already
        // cancelled by a successful connection skips it.
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
            _scanCts = null;
            Impl.StopDeviceScan();
        }

        isJoinSRReady = false;
    }

    public void OnDestroy()
    {
        if (_isConnnectedPropertyDisposable != null)
        {
            _isConnnectedPropertyDisposable.Dispose();
            _isConnnectedPropertyDisposable = null;
        }

        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
            _scanCts = null;
        }

        if (BLEManager.Instance != null)
        {
            BLEManager.Instance.OnGetListDevices -= ShowListDevices;
            BLEManager.Instance.OnFoundDevice -= AddDevice;
            BLEManager.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
        }
    }

    UIPopupOverlayFull uIPopupOverlayFull;
    [ContextMenu("TestPopup")]
    private void ShowTestPopup()
    {
         uIPopupOverlayFull =   SingletonMonoBehaviour<UIPopupManager>.Instance.ShowPopup<UIPopupOverlayFull>("PopupOverlayFull", "");
         uIPopupOverlayFull.SetNameDevice("Ha ha tesst thooi");
    }

    [ContextMenu("TestClosePopup")]
    private void CloseTestPopup()
    {
        if (uIPopupOverlayFull)
        {
            uIPopupOverlayFull.ActiveConnectSuccess();
        }
    }
}
