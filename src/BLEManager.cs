/*
 * Manages Bluetooth fitness devices as a singleton that survives scene loads. It scans, connects
 * and disconnects devices by name, and turns polled device data into speed, cadence, heart rate
 * and power. Start creates a BluetoothDevicesManager and runs its handler coroutine alongside
 * LoopGetData. After a 10 second delay, LoopGetData parses the manager's JSON once per second and
 * stores, for each metric, the value from the first device that supplies it. The getters read only
 * those stored fields, and GetCycleSpeed simulates coasting on the course slope when pedalling
 * stops during a race. Scan results go out through OnFoundDevice and OnGetListDevices, connection
 * changes through OnGetConnectionStatus, and bike commands as JSON through SetData unless IsDemo
 * is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ArduinoBluetoothAPI;
using BluetoothDevicesAPI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

public class BLEManager : SingletonMonoBehaviour<BLEManager>
{
    // Test
    public bool IsDemo = true;
    // ======= FACADE (Gatt Client) ==========
    BluetoothDevicesManager bluetoothDevicesManager;

    /// <summary>
    /// Raised once per scan with every found device whose address was not already in
    /// connectedDevices.
    /// </summary>
    public Action<List<BluetoothDevice>> OnGetListDevices;
    /// <summary>
    /// Raised during a scan only for device IDs that BluetoothHelper did not already hold.
    /// </summary>
    public Action<BluetoothDevice> OnFoundDevice;
    /// <summary>
    /// Receives the device name and the raw status integer; compare the status with
    /// (int)ConnectionStatus.CONNECTED.
    /// </summary>
    public Action<string, int> OnGetConnectionStatus;

    /// <summary>
    /// Grown only by AddOrRemoveConnectedDevice and trimmed by DisconnectDevice; ScanAsync reads it
    /// to skip known addresses.
    /// </summary>
    public List<ConnectedDeviceData> connectedDevices = new List<ConnectedDeviceData>();

    /// <summary>
    /// Which revolution source GetCycleSpeed and GetCadence prefer; LoopGetData sets these, and
    /// selecting one clears the other.
    /// </summary>
    private bool usingWheelRevolutionData;
    private bool usingCrankRevolutionData;
    /// <summary>
    /// Time and speed at which the current coasting curve starts, set while pedalling or when the
    /// slope changes.
    /// </summary>
    private float countTime;
    private float cycleSpeed;
    /// <summary>
    /// Null until a device first reports a positive value. After that, LoopGetData writes 0 on a
    /// tick without cadence or speed, while power keeps its accumulated total.
    /// </summary>
    private float? InstantaneousCadence, InstantaneousSpeed, InstantaneousPower;
    
    private float InstantaneousCadenceValue => InstantaneousCadence ?? 0;
    private float InstantaneousSpeedValue => InstantaneousSpeed ?? 0;
    
    /// <summary>
    /// Overwritten every LoopGetData tick, so each drops to 0 when no device supplies it.
    /// </summary>
    private float HeartRateBPM, WheelRevolutionData, CrankRevolutionData;
    
    /// <summary>
    /// Base level 5 at a weight of exactly 60. Each 3 units above adds a level (clamped 1 to 19)
    /// and each 3 below removes one (clamped 1 to 4), giving 1 to 24. Examples: 70 gives 3.33,
    /// truncated to 3, so level 8; 61 clamps up to 1, so level 6; 40 clamps to 4, so level 1.
    /// </summary>
    public int ResistanceLevel
    {
        get
        {
            // 根据红框内容，调整电动车阻力逻辑
            var level = 5; // 每日阻力
            if (RuntimeData.user.info.weight > 60)
            {
                level += (int) Mathf.Clamp((RuntimeData.user.info.weight - 60) / 3f , 1, 19);
            }
            else if(RuntimeData.user.info.weight < 60)
            {
                level -= (int)Mathf.Clamp((60 - RuntimeData.user.info.weight) / 3f, 1, 4);
            }
            return level;
        }
    }

    /// <summary>
    /// ScanAsync cancels its scan after 30 seconds unless the caller's token cancels first.
    /// </summary>
    private const int scanTimeInMs = 30000;
    
    private HashSet<string> devicePrefixs = new HashSet<string>{"MINOURA", "KICKR SNAP", "OMVR","BK6SC", "Nordic_CSC", "AFB6119"};
    
    private bool HasAFB6119 => bluetoothDevicesManager.HasAFB6119();

    /// <summary>
    /// Slope seen at the previous coasting step and the last speed returned; a slope change
    /// restarts the curve from _lastSpeed.
    /// </summary>
    private float _currentAngleSlope = 0;
    private float _lastSpeed = 0;
    private void Start()
    {
        //fix initialization error in iOS
        connectedDevices = new List<ConnectedDeviceData>();

        DontDestroyOnLoad(gameObject);
        bluetoothDevicesManager = new BluetoothDevicesManager();
        // Only connection changes are wired here; ConnectDevice attaches OnConnectionFailed to
        // each device it adds.
        bluetoothDevicesManager.OnConnectionChanged += OnConnectionChanged;
        StartCoroutine(bluetoothDevicesManager.DeviceManagerHandle());
        
        // LoopGetData reads bluetoothDevicesManager, so it starts only after the manager exists.
        StartCoroutine(LoopGetData());
    }

    public void DisconnectAllDevice()
    {
        // Iterates backwards because DisconnectDevice removes entries from this list during the
        // loop.
        for (int i = connectedDevices.Count - 1; i >= 0; i--)
        {
            if (connectedDevices[i].isConnected == (int) ConnectionStatus.CONNECTED)
            {
                DisconnectDevice(connectedDevices[i].deviceName);
            }
        }
    }

    private void OnDestroy()
    {
        if (bluetoothDevicesManager != null)
        {
            bluetoothDevicesManager.Dispose();
        }
    }

    public void ScanBLE(CancellationToken cancellationToken = default)
    {
        // The task is not awaited, so this returns at once and results arrive only through the
        // events.
        ScanAsync(cancellationToken).ConfigureAwait(true);
    }
    
    private async Task ScanAsync(CancellationToken cancellationToken = default)
    {
        Debug.LogError("Start ScanAsync");
        var bluetoothDevices = new List<BluetoothDevice>();
        var cts = new CancellationTokenSource();
        
        // Linking the 30 second source with the caller's token stops the scan on whichever cancels
        // first.
        using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, cancellationToken);
        cts.CancelAfter(scanTimeInMs);
        await foreach (var item in BluetoothHelper.ScanDevicesAsync(linkedTokenSource.Token))
        {
            // Devices already connected, matched by address, are only logged and appear in neither
            // event.
            if (!connectedDevices.Any(x => x.deviceAddress == item.DeviceAddress))
            {
                bluetoothDevices.Add(item);
                OnScanFoundDevice(item);
            }
            else
            {
                Debug.Log("OnScanFoundDevice Exits: " + item.DeviceName + ", " + item.DeviceID);
            }
        }
        
        Debug.LogError("End ScanAsync");
        OnScanEnded(bluetoothDevices);
    }

    public void OnConnectionChanged(BLEDevices device)
    {
        string deviceName = device.GetDeviceName();
        int status = device.GetConnStatus();
        OnGetConnectionStatus?.Invoke(deviceName, status);
        Debug.Log("OnConnectionChanged: " + deviceName + " - connected:   " + (status == (int)ConnectionStatus.CONNECTED).ToString() + " - category: " + device.Category + " - GenericCategory: " + device.Category);
    }

    public void OnConnectionFailed(BLEDevices device)
    {
        string deviceName = device.GetDeviceName();
        int status = device.GetConnStatus();
        OnGetConnectionStatus?.Invoke(deviceName, status);
        // Unsubscribes so the failure is reported once; each ConnectDevice call subscribes again
        // on the device it returns.
        device.OnDeviceConnectFailed -= OnConnectionFailed;
        Debug.Log("OnConnectionFailed: " + deviceName + " - connected:   " + (status == (int)ConnectionStatus.CONNECTED).ToString() + " - category: " + device.Category + " - GenericCategory: " + device.Category);
    }

    private void OnScanEnded(List<BluetoothDevice> devices)
    {
        OnGetListDevices?.Invoke(devices);
    }

    private void OnScanFoundDevice(BluetoothDevice device)
    {   
        Debug.Log("OnScanFoundDevice: " + device.DeviceName + ", " + device.DeviceID);
        // A same-ID entry is replaced so the helper holds the latest data, but OnFoundDevice fires
        // only for new IDs.
        BluetoothDevice dExist = BluetoothHelper.CheckDeviceWithSameIdExist(device);
        if(dExist!=null){
            BluetoothHelper.RemoveDevice(dExist);
        }
        BluetoothHelper.FeedDevice(device);
        if(dExist == null)
      {
            OnFoundDevice?.Invoke(device);
        }
    }

    public void ConnectDevice(string deviceName)
    {
        BLEDevices ble = bluetoothDevicesManager.AddDevice(deviceName, true);
        ble.OnDeviceConnectFailed += OnConnectionFailed;
    }
    public void DisconnectDevice(string deviceName)
    {
        // Removes only the first entry with that name; the break stops the foreach from continuing
        // over a modified list. The manager removes the device even when no entry matched.
        foreach (var d in connectedDevices)
        {
            if (d.deviceName == deviceName)
            {
                connectedDevices.Remove(d);
                break;
            }
        }
        bluetoothDevicesManager.RemoveDevice(deviceName);
    }

    public void SetResistanceLevel(int level)
    {
    }

    /// <summary>
    /// Preference order: reported cadence, then crank, then wheel, each through CalculateSpeed.
    /// CalculateSpeed records speed and time while rpm &gt; 0. With rpm at 0 outside a running,
    /// started race, it returns the given speed; inside one, it decays speed under slope.
    /// </summary>
    public float GetCycleSpeed()
    {
        float CalculateSpeed(float rpm, float speed)
        {
            if (rpm > 0)
            {
                countTime = Time.time;
                cycleSpeed = _lastSpeed = speed;
                IsCycling = true;
            }
            else
            {
                // 减速
                if (SingletonMonoBehaviour<GameController>.Instance == null || 
                    !SingletonMonoBehaviour<GameController>.Instance.IsRacing || 
                    !SingletonMonoBehaviour<GameController>.Instance.IsRealyStartGame)
                {
                    _lastSpeed = 0;
                    cycleSpeed = _lastSpeed = speed;
                    IsCycling = false;
                    return cycleSpeed;
                }
                IsCycling = false;
                // A slope change restarts the curve, so the current speed and time become the new
                // starting point.
                if (_currentAngleSlope != CourseDataEncoder.Instance.CurrentAngleSlope)
                {
                    _currentAngleSlope = CourseDataEncoder.Instance.CurrentAngleSlope;
                    cycleSpeed = _lastSpeed;
                    countTime = Time.time;
                }
                // Converts km/h to m/s, adds deceleration × seconds and converts back. Example:
                // slope 0 gives −9.8 × 0.08 × 0.5 = −0.392 m/s², so 18 km/h (5 m/s) after 5 s is
                // 3.04 m/s, or 10.944 km/h. Uphill drops the 0.5 factor and adds the sine term.
                var θ = CourseDataEncoder.Instance.CurrentAngleSlope * Math.PI/180;
                const double g = 9.8;
                var rate = CourseDataEncoder.Instance.CurrentAngleSlope > 0 ? 1 : 0.5f;
                var deRate = -g * (Math.Sin(θ) + 0.08f * Math.Cos(θ) * rate);
                var t = (Time.time - countTime);
                var newSpeed = (float)(cycleSpeed * 1000 / 3600 + deRate * t) * 3.6f;
                // Mathf.Clamp checks the lower bound first, so a negative result becomes 0 and a
                // positive one is unchanged.
                _lastSpeed = Mathf.Clamp(newSpeed , 0, newSpeed);
                return _lastSpeed;
            }
            return cycleSpeed;
        }
        // Once any device has reported cadence this field stays non-null (0 when absent), so this
        // branch takes every later call. Device speed is used when reported, otherwise cadence is
        // converted.
        if (InstantaneousCadence != null)
        {
            Debug.LogWarning(" --1.7.5-- --- InstantaneousCadence: " + InstantaneousCadence);

            return CalculateSpeed((float) InstantaneousCadence, InstantaneousSpeed ?? MyUtils.ConvertCadenceToSpeed((float) InstantaneousCadence));
        }

        if (usingCrankRevolutionData)
        {
            Debug.LogWarning(" --1.7.5-- --- usingCrankRevolutionData: " + CrankRevolutionData);
            return CalculateSpeed(CrankRevolutionData, MyUtils.ConvertCadenceToSpeed(CrankRevolutionData));
        }

        if (usingWheelRevolutionData)
        {
            Debug.LogWarning(" --1.7.5-- ---- usingWheelRevolutionData: " + WheelRevolutionData);
            return CalculateSpeed(WheelRevolutionData, MyUtils.ConvertWheelRevolutionToSpeed(WheelRevolutionData));
        }

        if (InstantaneousSpeed != null)
        {
            Debug.LogWarning(" --1.7.5-- --- InstantaneousSpeed " + InstantaneousSpeed.HasValue);

            return (float) InstantaneousSpeed;
        }

        if (InstantaneousCadence != null)
        {
            Debug.LogWarning(" --1.7.5-- --- InstantaneousCadence " + InstantaneousCadence.HasValue);
            return MyUtils.ConvertCadenceToSpeed((float) InstantaneousCadence);
        }
        
        if (CrankRevolutionData > 0)
        {
            Debug.LogWarning(" --1.7.5-- --- CrankRevolutionData " + CrankRevolutionData);
                            
            return MyUtils.ConvertCadenceToSpeed(CrankRevolutionData);
        }

        if (WheelRevolutionData > 0)
        {
            Debug.LogWarning(" --1.7.5-- --- WheelRevolutionData " + WheelRevolutionData);

            return MyUtils.ConvertWheelRevolutionToSpeed(WheelRevolutionData);
        }

        return InstantaneousSpeedValue;
    }

    public bool IsCycling { get; set; }

    public float GetCadence()
    {
        // Crank and wheel flags come before reported cadence here, unlike GetCycleSpeed; with
        // neither flag set, it returns cadence or 0.
        if (usingCrankRevolutionData)
        {
            return CrankRevolutionData;
        }

        if (usingWheelRevolutionData)
        {
            return MyUtils.ConvertWheelRevolutionToCadence(WheelRevolutionData);
        }

        return InstantaneousCadenceValue;
    }

    public float GetHeartRate()
    {
        return HeartRateBPM;
    }

    public float? GetWatt()
    {
        // Null until positive power arrives, and again after ResetData; otherwise the total from
        // LoopGetData.
        return InstantaneousPower;
    }

    public void AddOrRemoveConnectedDevice(ConnectedDeviceData device, int status)
    {
        Debug.Log(string.Format(" --1.7.5-- AddOrRemoveConnectedDevice device = {0}  status = {1}", device, status));
        Debug.Log(2);
        Debug.Log(SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count);
        if (status == (int)ConnectionStatus.CONNECTED)
        {
            SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Add(device);
        }
        else
        {
            SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Remove(device);
        }
    }

    /// <summary>
    /// Clears only power, so the next positive reading restarts the LoopGetData total from zero.
    /// </summary>
    public void ResetData()
    {
        InstantaneousPower = null;
    }
    public void StartInBikeDoor()
    {
        if (!IsDemo)
        {
            // CommandInfo is serialised with JsonUtility and passed to the manager's SetData; the
            // other commands follow the same pattern.
            var d = new BluetoothDevicesAPI.AFB6119.CommandInfo();
            d.command = "Start";
            string json = JsonUtility.ToJson(d);
            bluetoothDevicesManager.SetData(json);
            Debug.Log("StartBikeDoor");
        }
    }
    public void StopInBikeDoor()
    {
        if (!IsDemo)
        {
            BluetoothDevicesAPI.AFB6119.CommandInfo d = new BluetoothDevicesAPI.AFB6119.CommandInfo();
            d.command = "Stop";
            string json = JsonUtility.ToJson(d);
            bluetoothDevicesManager.SetData(json);
            Debug.Log("StopBikeDoor");
        }
    }
    public void SetResistanceLevelInBikeDoor(int level, int incline = 0)
    {
        if (!IsDemo)
        {
            var d = new BluetoothDevicesAPI.AFB6119.CommandInfo();
            d.command = "SetData";
            d.ResistanceLevel = level;
            d.incline = incline;
            string json = JsonUtility.ToJson(d);
            bluetoothDevicesManager.SetData(json);
            Debug.Log(json);
        }
    }

    /// <summary>
    /// Runs for the object's lifetime. It wraps the manager's output as an allDevicesData field
    /// because JsonUtility cannot read a top-level array.
    /// </summary>
    IEnumerator LoopGetData()
    {
        yield return new WaitForSeconds(10);
        while (true)
        {
            yield return new WaitForSeconds(1);

            string allData = bluetoothDevicesManager.GetData();
            allData = "{\"allDevicesData\":" + allData + "}";
            Debug.Log(" --1.7.5-- allData: " + allData);
            // This local shadows the connectedDevices field, which is not updated here.
            ConnectedDeviceData[] connectedDevices;
            if (!string.IsNullOrEmpty(allData))
            {
                try
                {
                    connectedDevices = JsonUtility.FromJson<DevicesDataList>(allData).allDevicesData;
                }
                catch (System.Exception e)
                {
                    // Bad JSON is logged and handled like no devices, so every reading falls to
                    // its empty value.
                    Debug.Log(e.Message);
                    connectedDevices = null;
                }
            }
            else
            {
                connectedDevices = null;
            }

            // Each tick starts empty and each metric takes the first device that supplies it; only
            // the source flags carry over.
            float newHeartRateBPM = 0;
            float? newInstantaneousCadence = null;
            float? newInstantaneousSpeed = null;
            float? newInstantaneousPower = null;
            float newWheelRevolutionData = 0;
            float newCrankRevolutionData = 0;
            if (connectedDevices != null && connectedDevices.Length > 0)
            {
                string rs = " --1.7.5-- connectedDevices: ";
                Debug.Log(rs + connectedDevices.Length);
                foreach (ConnectedDeviceData item in connectedDevices)
                {
                    // Takes the first nonzero heart rate; a device reporting 0 leaves the slot for
                    // the next device.
                    if (newHeartRateBPM == 0)
                    {
                        newHeartRateBPM = item.HeartRateBPM;
                        Debug.Log(" --1.7.5-- HeartRateBPM: " + newHeartRateBPM);
                    }

                    if (newInstantaneousCadence == null)
                    {
                        if (item.InstantaneousCadence > 0)
                        {
                            newInstantaneousCadence = item.InstantaneousCadence;
                            Debug.Log(" --1.7.5-- InstantaneousCadence: " + newInstantaneousCadence);
                        }
                    }


                    if (newInstantaneousSpeed == null)
                    {
                        if (item.InstantaneousSpeed > 0)
                        {
                            newInstantaneousSpeed = item.InstantaneousSpeed;
                            Debug.Log(" --1.7.5-- InstantaneousSpeed: " + newInstantaneousSpeed);
                        }
                    }


                    if (newInstantaneousPower == null)
                    {
                        if (item.InstantaneousPower > 0)
                        {
                            newInstantaneousPower = item.InstantaneousPower;
                            Debug.Log(" --1.7.5-- InstantaneousPower: " + newInstantaneousPower);
                        }
                    }

                    //Wheel
                    if (item.WheelRevolutionData > 0 || usingWheelRevolutionData)
                    {
                        // good
                        if (newWheelRevolutionData == 0)
                        {
                            usingWheelRevolutionData = true;
                            usingCrankRevolutionData = false;

                            newWheelRevolutionData = item.WheelRevolutionData;
                            Debug.Log(" --1.7.5-- WheelRevolutionData sensor: " + newWheelRevolutionData);
                        }
                    }

                    if (item.WheelRevolutionData > 0 && newWheelRevolutionData == 0)
                    {
                        newWheelRevolutionData = item.WheelRevolutionData;
                        usingWheelRevolutionData = false;
                        Debug.Log(" --1.7.5-- WheelRevolutionData: " + newWheelRevolutionData);
                    }


                    // Crank
                    if (item.CrankRevolutionData > 0 || usingCrankRevolutionData)
                    {
                        // good
                        if (newCrankRevolutionData == 0)
                        {
                            usingCrankRevolutionData = true;
                            usingWheelRevolutionData = false;

                            newCrankRevolutionData = item.CrankRevolutionData;
                            Debug.Log(" --1.7.5-- CrankRevolutionData sensor: " + newCrankRevolutionData);

                            continue;
                        }
                    }

                    if (item.CrankRevolutionData > 0 && newCrankRevolutionData == 0)
                    {
                        newCrankRevolutionData = item.CrankRevolutionData;
                        usingCrankRevolutionData = false;
                        Debug.Log(" --1.7.5-- CrankRevolutionData: " + newCrankRevolutionData);
                    }
                }
            }

            // After the first report, a tick without cadence or speed writes 0, which
            // GetCycleSpeed treats as not pedalling.
            if (newInstantaneousCadence != null)
            {
                InstantaneousCadence = newInstantaneousCadence;
            }
            else
            {
                if (InstantaneousCadence != null)
                {
                    InstantaneousCadence = 0;
                }
            }

            if (newInstantaneousSpeed != null)
            {
                InstantaneousSpeed = newInstantaneousSpeed;
            }
            else
            {
                if (InstantaneousSpeed != null)
                {
                    InstantaneousSpeed = 0;
                }
            }
            
            if (newInstantaneousPower != null)
            {
                if (InstantaneousPower == null)
                {
                    InstantaneousPower = 0; 
                }

                // Adds a thousandth of each positive reading: 200 over ten ticks adds 2, and ticks
                // without power leave the total unchanged.
                InstantaneousPower = InstantaneousPower + newInstantaneousPower / 1000;
            }

            HeartRateBPM = newHeartRateBPM;
            WheelRevolutionData = newWheelRevolutionData;
            CrankRevolutionData = newCrankRevolutionData;
        }
    }
}
