/*
 * Test version of the device screen: it shows the connected devices at start, starts a cancellable
 * BLE scan when the scan button is clicked, and rebuilds the whole list whenever BLEManager
 * reports the scanned devices. Status events update the matching list entry and BLEManager's
 * connected list, but not the on-screen item. Event subscriptions added in Start are removed in
 * OnDestroy.
 */
using System;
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

public class ConnectDeviceScreenForTest : MonoBehaviour
{
    [SerializeField] private Button btnBackScreen;
    [SerializeField] private Button btnScan;
    [SerializeField] private UIScrollBase deviceScroll;
    private List<ItemDataBase> lstDeviceData;
    private CancellationTokenSource _scanCts = new CancellationTokenSource();

    private void Start()
    {
        btnBackScreen.onClick.AddListener(OnClickBack);
        btnScan.onClick.AddListener(OnClickScanDevice);
        BLEManager.Instance.OnGetListDevices += ShowListDevices;
        BLEManager.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
        // Passing null lists only the connected devices, before any scan has finished.
        ShowListDevices(null);
    }

    private void OnEnable()
    {
    }

    private void Update()
    {
    }

    private void OnClickScanDevice()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
        }

        _scanCts = new CancellationTokenSource();
        BLEManager.Instance.ScanBLE(_scanCts.Token);
    }

    private void ShowListDevices(List<BluetoothDevice> devices)
    {
        lstDeviceData = new List<ItemDataBase>();
        // Connected devices are always listed first, with 2 as the first numeric argument, and
        // scanned devices follow with 0; a device that is in both lists appears twice.
        if (BLEManager.Instance.connectedDevices.Count > 0)
        {
            foreach (var device in BLEManager.Instance.connectedDevices)
            {
                lstDeviceData.Add(new ConnectedDeviceData(device.deviceName, device.Category, device.GenericCategory, device.deviceAddress, 2,
                    0, 0, 0, 0, 0, 0));
            }
        }

        if (devices != null)
        {
            foreach (var device in devices)
            {
                lstDeviceData.Add(new ConnectedDeviceData(device.DeviceName, device.Category, device.GenericCategory, device.DeviceAddress, 0, 0, 0, 0, 0, 0,
                    0));
            }
        }

        deviceScroll.Initialize(lstDeviceData, null);
    }

    private void OnDeviceSelected(int index)
    {
    }

    private void OnGetConnectionStatus(string deviceName, int status)
    {
        // Each entry is cast to ConnectedDeviceData; only the first exact name match changes, and
        // the scroll items are not refreshed.
        foreach (ConnectedDeviceData device in lstDeviceData)
        {
            if (device.deviceName.Equals(deviceName))
            {
                device.isConnected = status;
                BLEManager.Instance.AddOrRemoveConnectedDevice(device, status);
                break;
            }
        }
    }

    private void OnClickBack()
    {
        this.gameObject.SetActive(false);
    }

    public void OnClickDemo()
    {
        BLEManager.Instance.IsDemo = true;
        SceneManager.LoadScene("GameScene");
    }

    private void OnDisable()
    {
        // Disabling ends this screen's scan, and the token is nulled so the next scan click starts
        // from a fresh token.
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
            _scanCts = null;
        }
    }

    public void OnDestroy()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
        }

        BLEManager.Instance.OnGetListDevices -= ShowListDevices;
        BLEManager.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
    }
}
