/*
 * Manages Bluetooth LE peripherals on top of BluetoothHelper. BLEDevices wraps one helper instance
 * per peripheral and turns its connection, scan and characteristic events into a status value, a
 * lock flag and per-characteristic callbacks. BluetoothDevicesManager drives every device from a
 * Unity coroutine: callers queue adds, removals and scan requests, and DeviceManagerHandle applies
 * them every 0.1 s. On each pass it also reports status changes, hands out scan results,
 * reconnects, and issues pending reads and writes. Scan results sit in one static list shared by
 * all BLEDevices instances, and while any device holds its lock the coroutine only reports status.
 */
using ArduinoBluetoothAPI;
using UnityEngine;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

namespace BluetoothDevicesAPI {
    #region BLEDevices class
    public class BLEDevices : IDisposable {

        /// <summary>
        /// Raw status as set by this class. GetConnStatus may report something else while the
        /// device is not yet connected.
        /// </summary>
        public int CONN_STATUS => conn_status;

        private const uint FLAG_READ = 0x01; /* Read request. */
        private const uint FLAG_WRITE = 0x02; /* Write request. */

        /// <summary>
        /// Milliseconds, compared against DateTime.Now ticks divided by TicksPerMillisecond, so
        /// 20000 is a 20 second throttle for both Rescan and WantConnect.
        /// </summary>
        private const int reconnect_interval = 20000;


        /// <summary>
        /// Returns true when the characteristic has a command waiting; ExecCommand writes data only
        /// when command equals FLAG_WRITE.
        /// </summary>
        public delegate bool GetPendingCommandFn(out uint command, out byte[] data);
        /// <summary>
        /// Receives each value that arrives for a matching characteristic; this class ignores the
        /// returned int.
        /// </summary>
        public delegate int UpdateDataFn(byte[] data);

        public event BluetoothDevicesManager.ConnEventFn OnDeviceConnectFailed;

        /// <summary>
        /// Same value as IsLock(); the manager reads it to hold back a first connect report until
        /// subscriptions are done.
        /// </summary>
        public bool Islock => mlock;

        /// <summary>
        /// Static, so every BLEDevices instance reads and overwrites the same scan results. A scan
        /// by one device feeds reconnects of all of them, and the list is emptied whenever any
        /// device connects or fails to connect.
        /// </summary>
        private static List<BluetoothDevice> listDevices = new List<BluetoothDevice>();
        /// <summary>
        /// Millisecond timestamp of the last connect attempt or throttled rescan; WantConnect
        /// refuses to reconnect until 20 s after it.
        /// </summary>
        private long last_event = 0;
        private long last_rescan = 0;
        private bool scan_done = false;
        /// <summary>
        /// True while a connect or scan is in progress; the manager skips scan, remove, reconnect,
        /// read and command work while any device holds it.
        /// </summary>
        private bool mlock = false;
        private bool enable_reconnect = false;
        /// <summary>
        /// Set only for scans started by Rescan, so OnFoundDevice stops the scan as soon as the
        /// wanted name appears.
        /// </summary>
        private bool enable_found_stop = false;
        /// <summary>
        /// conn_status follows this class's own connect steps, while real_conn_status mirrors the
        /// helper's IsConnected on every connection change; GetConnStatus combines them.
        /// </summary>
        private int conn_status = BluetoothDevicesManager.DEVICE_DISCONNECT;
        private int real_conn_status = BluetoothDevicesManager.DEVICE_DISCONNECT;
        private string fullName = "";
        /// <summary>
        /// One registered characteristic. permis keeps the caller's bits, and flag holds only
        /// FLAG_READ while a first read is still owed.
        /// </summary>
        private class UUIDInfo {
            public string servcUUID;
            public string charcUUID;
            public uint permis;
            public uint flag;
            public BluetoothHelperCharacteristic charcHelper;
            public UpdateDataFn callbackUpdateData;
            public GetPendingCommandFn callbackGetCommand;
        }
        private List<UUIDInfo> ListUUIDInfo = new List<UUIDInfo>();
        private BluetoothHelper bleHelper;
        /// <summary>
        /// Receives the value of the characteristic registered in the constructor;
        /// GetManufacturerName reads it back.
        /// </summary>
        private CharcManufacturerName manufacturerNameCharc = new CharcManufacturerName();

        protected bool enable_pair;

        /// <summary>
        /// Gives each device its own helper and routes every helper event to the handlers below.
        /// The token source must exist before any helper event arrives, because every handler
        /// checks _ct.
        /// </summary>
        public BLEDevices() {
            UnRegisterCallbacks();
            if (bleHelper != null) {
                bleHelper.Dispose();
            }
            bleHelper = BluetoothHelper.GetNewInstance();
            bleHelper.OnConnected += OnConnected;
            bleHelper.OnConnectionFailed += OnConnectionFailed;
            bleHelper.OnConnectionChanged += OnConnectionChanged;

            bleHelper.OnScanEnded += OnScanEnded;
            bleHelper.OnScanFoundedDevice += OnScanFoundedDevice;
            bleHelper.OnFoundDevice += OnFoundDevice;

            bleHelper.OnCharacteristicChanged += OnCharacteristicChanged;
            bleHelper.OnCharacteristicNotFound += OnCharacteristicNotFound;
            bleHelper.OnServiceNotFound += OnServiceNotFound;

            // Registered first, so ExecRead tries this characteristic before any a subclass adds.
            AddServiceCharacteristic("180A", "2A29", FLAG_READ, manufacturerNameCharc.UpdateData);
            Debug.Log("BLEDevices init");

            _cts = new System.Threading.CancellationTokenSource();
            _ct = _cts.Token;
        }

        /// <summary>
        /// Detaches exactly the handlers the constructor attached, so a disposed helper cannot call
        /// back into this object.
        /// </summary>
        private void UnRegisterCallbacks() {
            if (bleHelper != null) {
                bleHelper.OnConnected -= OnConnected;
                bleHelper.OnConnectionFailed -= OnConnectionFailed;
                bleHelper.OnConnectionChanged -= OnConnectionChanged;

                bleHelper.OnScanEnded -= OnScanEnded;
                bleHelper.OnScanFoundedDevice -= OnScanFoundedDevice;

                bleHelper.OnFoundDevice -= OnFoundDevice;

                bleHelper.OnCharacteristicChanged -= OnCharacteristicChanged;
                bleHelper.OnCharacteristicNotFound -= OnCharacteristicNotFound;
                bleHelper.OnServiceNotFound -= OnServiceNotFound;
            }
        }

        /// <summary>
        /// Subclasses override this; GetData, SetData and HasAFB6119 choose their cast from the
        /// value it returns.
        /// </summary>
        public virtual BLE_DEVICE GetDeviceType() {
            return BLE_DEVICE.NONE;
        }

        /// <summary>
        /// Stores the name locally and on the helper. A non-empty name is what makes the manager
        /// track the device and lets WantConnect return true.
        /// </summary>
        public void SetDeviceName(string name) {
            fullName = name;
            bleHelper.setDeviceName(name);
        }

        public string GetDeviceName() {
            return fullName;
        }

        public string Category => bleHelper.getCategory();

        public string GenericCategory => bleHelper.getCategory();

        public BluetoothDevice DeviceInfo { get; set; }

        /// <summary>
        /// Starts one connect attempt only from the disconnected state and returns false otherwise,
        /// so repeated calls while connecting are ignored. On success it sets the lock, which
        /// OnConnectedAsync or OnConnectionFailed later releases.
        /// </summary>
        public bool Connect() {
            if (conn_status != BluetoothDevicesManager.DEVICE_DISCONNECT) {
                return false;
            }

            bleHelper.setPairFlag(enable_pair);

            Debug.Log("Connect to " + bleHelper.getDeviceName() + " - category: " + bleHelper.getCategory() + " - genericcategory: " + bleHelper.getGenericCategory());

            // Stamped before the attempt, so WantConnect waits 20 s before another reconnect try
            // even if this one fails quickly.
            last_event = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            try {
                if (Application.platform == RuntimePlatform.Android) {
                    bleHelper.ConnectOnAndroid();
                }
                else {
                    bleHelper.Connect();
                }
            }
            catch (Exception ex) {
                // Handle any exceptions that may occur during connection
                Debug.Log(ex);
                // The status stays disconnected and the lock stays unset, so a later WantConnect
                // pass may try again.
                return false;
            }
            conn_status = BluetoothDevicesManager.DEVICE_CONNECTING;

            Debug.Log($" --1.7.5-- Connect conn_status = {conn_status}");

            mlock = true;
            return true;
        }

        public void Disconnect() {
            bleHelper.Disconnect();
        }

        /// <summary>
        /// Takes the lock before scanning; OnScanEnded releases it, or the catch and false-result
        /// paths release it when the scan never starts. The paired-device loop only logs and cannot
        /// stop the scan.
        /// </summary>
        public void Scan() {
            mlock = true;
            try {
                foreach (BluetoothDevice d in bleHelper.getPairedDevicesList()) {
                    Debug.Log(d.DeviceName + " " + d.DeviceAddress);
                }
            }
            catch (Exception e) {
                Debug.Log(e);
            }
            try {

                Debug.Log("Start scan");

                bool retval;
                if (Application.platform != RuntimePlatform.Android) {
                    retval = bleHelper.ScanNearbyDevices();
                }
                else {
                    retval = bleHelper.ScanNearbyDevicesOnAndroid();
                }
                if (!retval) {
                    mlock = false;
                }
            }
            catch (Exception e) {
                Debug.Log(e);
                mlock = false;
            }
        }

        /// <summary>
        /// Starts a scan at most once per 20 s. Example: last_rescan 5000 and curtime 20000 gives
        /// 25000 &gt; 20000, so it returns false and moves last_event to 20000, which also delays
        /// WantConnect.
        /// </summary>
        public bool Rescan() {
            long curtime = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (last_rescan != 0 && last_rescan + reconnect_interval > curtime) {
                last_event = curtime;
                return false;
            }

            last_rescan = curtime;
            enable_found_stop = true;
            Scan();
            return true;
        }

        /// <summary>
        /// Returns a copy, so callers can filter or hold it while later scans clear or refill the
        /// shared list.
        /// </summary>
        public static List<BluetoothDevice> GetScanResult() {
            var result = new List<BluetoothDevice>(listDevices);
            Debug.Log("----GetScanResult");
            foreach (BluetoothDevice device in result) {
                Debug.Log(device.DeviceID + " - category: " + device.Category);
            }
            Debug.Log("----End GetScanResult");
            return result;
        }

        public void SetAutoConnect(bool autoConnect) {
            enable_reconnect = autoConnect;
        }

        public bool IsLock() {
            return mlock;
        }

        /// <summary>
        /// Decides whether the manager should attempt a reconnect on this pass. Example with
        /// auto-connect on: last_event 1000 and curtime 15000 gives false; at curtime 21001 the
        /// result is true.
        /// </summary>
        public bool WantConnect() {
            if (fullName == "") return false;
            if (conn_status != BluetoothDevicesManager.DEVICE_DISCONNECT) return false;

            long curtime = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            /* If scan is already done, won't show founded device in next 20sec */
            if (scan_done == true) {
                last_event = curtime;
                scan_done = false;
                return enable_reconnect;
            }
            else if (last_event != 0 && last_event + reconnect_interval > curtime) {
                return false;
            }

            return enable_reconnect;
        }

        /// <summary>
        /// Once connected, returns conn_status; otherwise returns the helper-reported status.
        /// Example: while connecting with real_conn_status 0 it returns 0, not DEVICE_CONNECTING.
        /// </summary>
        public int GetConnStatus() {
            return (conn_status != BluetoothDevicesManager.DEVICE_CONNECTED) ? real_conn_status : conn_status;
        }

        /// <summary>
        /// UUIDs are matched by substring against upper-cased helper names, so register them in
        /// upper case. Only FLAG_READ in permis marks a read as owed.
        /// </summary>
        protected void AddServiceCharacteristic(string servcUUID, string charcUUID, uint permis, UpdateDataFn dataFn) {
            var uuidInfo = new UUIDInfo();

            uuidInfo.charcUUID = charcUUID;
            uuidInfo.servcUUID = servcUUID;
            uuidInfo.permis = permis;
            uuidInfo.callbackUpdateData = dataFn;
            uuidInfo.callbackGetCommand = null;
            uuidInfo.charcHelper = new BluetoothHelperCharacteristic(charcUUID, servcUUID);

            if ((permis & FLAG_READ) == FLAG_READ) {
                uuidInfo.flag |= FLAG_READ;
            }

            ListUUIDInfo.Add(uuidInfo);
        }

        /// <summary>
        /// Relies on the overload above appending exactly one entry, so the last entry is the one
        /// just added.
        /// </summary>
        protected void AddServiceCharacteristic(string servcUUID, string charcUUID, uint permis, UpdateDataFn dataFn, GetPendingCommandFn commandFn) {
            AddServiceCharacteristic(servcUUID, charcUUID, permis, dataFn);

            int idx = ListUUIDInfo.Count - 1;
            ListUUIDInfo[idx].callbackGetCommand = commandFn;
        }

        /// <summary>
        /// Issues at most one read per call, for the first characteristic still owing a value. The
        /// flag clears when a value arrives, so the same read repeats on later passes until then.
        /// </summary>
        public bool ExecRead() {
            if (conn_status != BluetoothDevicesManager.DEVICE_CONNECTED) return false;

            for (int i = 0; i < ListUUIDInfo.Count; i++) {
                if ((ListUUIDInfo[i].flag & FLAG_READ) == FLAG_READ) {
                    bleHelper.ReadCharacteristic(ListUUIDInfo[i].charcHelper);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops at the first callback reporting a pending command and returns true even when the
        /// command is not a write. Each call therefore consumes at most one command.
        /// </summary>
        public bool ExecCommand() {
            if (conn_status != BluetoothDevicesManager.DEVICE_CONNECTED) return false;

            for (int i = 0; i < ListUUIDInfo.Count; i++) {
                uint command;
                byte[] data;
                if (ListUUIDInfo[i].callbackGetCommand != null && ListUUIDInfo[i].callbackGetCommand(out command, out data) == true) {
                    if (command == FLAG_WRITE) {
                        bleHelper.WriteCharacteristic(ListUUIDInfo[i].charcHelper, data);
                    }
                    return true;
                }
            }
            return false;
        }

        public string GetManufacturerName() {
            return manufacturerNameCharc.GetManufacturerName();
        }

        /* defalt callback */

        void OnFoundDevice(BluetoothHelper helper, BluetoothDevice device) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            if (enable_found_stop == true && device.DeviceName == fullName) {
                bleHelper.StopScan();
            }
            DeviceInfo = device;
        }

        /// <summary>
        /// Replaces the shared list with the helper's final list, releases the lock and marks
        /// scan_done for WantConnect.
        /// </summary>
        void OnScanEnded(BluetoothHelper helper, LinkedList<BluetoothDevice> devices) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            Debug.Log("Scan done!");
            listDevices.Clear();
            foreach (BluetoothDevice device in devices) {
                listDevices.Add(device);
            }
            mlock = false;
            scan_done = true;
            enable_found_stop = false;

            // Clear found device callback
            OnFoundedDevice = null;
        }

        public Action<BluetoothDevice> OnFoundedDevice;
        /// <summary>
        /// Appends every live result to the shared list, which OnScanEnded later replaces with the
        /// helper's full list.
        /// </summary>
        void OnScanFoundedDevice(BluetoothHelper helper, BluetoothDevice device) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            Debug.LogError("OnScanFoundedDevice: " + device.DeviceName);
            listDevices.Add(device);

            OnFoundedDevice?.Invoke(device);
        }

        protected virtual void OnConnected(BluetoothHelper helper) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            OnConnectedAsync(helper);
        }



        /// <summary>
        /// Runs as async void from the connect event. For each discovered characteristic matching a
        /// registration, it subscribes when permis has bit 4 or 8, then waits 100 ms. Status
        /// becomes connected and the lock is released only after all matches are done, so the
        /// manager's first connect report never precedes the subscriptions.
        /// </summary>
        protected async void OnConnectedAsync(BluetoothHelper helper) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            Debug.Log("Connected to " + helper.getDeviceName());
            List<BluetoothHelperService> services = helper.getGattServices();

            foreach (BluetoothHelperService x in services) {
                foreach (var item in x.getCharacteristics()) {
                    Debug.Log("Service : [" + x.getName() + "], characteristic : [" + item.getName() + "]");
                    string servcUUID = item.getService().ToUpper();
                    string charcUUID = item.getName().ToUpper();

                    for (int i = 0; i < ListUUIDInfo.Count; ++i) {
                        // Substring test, so a short registered UUID matches inside the helper's
                        // longer upper-case UUID string.
                        if (charcUUID.Contains(ListUUIDInfo[i].charcUUID) && servcUUID.Contains(ListUUIDInfo[i].servcUUID)) {
                            if ((ListUUIDInfo[i].permis & 4u) == 4u || (ListUUIDInfo[i].permis & 8u) == 8u) {
                                await bleHelper.Subscribe(item.getService(), item.getName(), (int)ListUUIDInfo[i].permis);
                            }
                            await Task.Delay(100);
                        }
                    }
                }
            }
            conn_status = BluetoothDevicesManager.DEVICE_CONNECTED;
            Debug.Log($" --1.7.5-- OnConnectedAsync  conn_status = {conn_status}");

            mlock = false;
            // Clearing the shared results makes the next reconnect by any device start from a
            // fresh scan.
            listDevices.Clear();
        }

        /// <summary>
        /// Returns the device to disconnected and releases the lock so WantConnect can retry. It
        /// also clears the shared scan results and notifies OnDeviceConnectFailed subscribers.
        /// </summary>
        protected virtual void OnConnectionFailed(BluetoothHelper helper) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            conn_status = BluetoothDevicesManager.DEVICE_DISCONNECT;
            Debug.Log($" --1.7.5-- OnConnectionFailed  conn_status = {conn_status}");

            mlock = false;
            Debug.Log("Connection failed [" + bleHelper.getDeviceName() + "]");

            listDevices.Clear();
            OnDeviceConnectFailed?.Invoke(this);
        }

        /// <summary>
        /// Updates only the mirrored status. The manager sees the change through GetConnStatus
        /// while conn_status is not connected.
        /// </summary>
        protected virtual void OnConnectionChanged(BluetoothHelper helper) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            if (bleHelper.IsConnected()) {
                real_conn_status = BluetoothDevicesManager.DEVICE_CONNECTED;
            }
            else {
                real_conn_status = BluetoothDevicesManager.DEVICE_DISCONNECT;
            }
        }

        /// <summary>
        /// Routes an incoming value to every registration matching both UUIDs. The first value also
        /// clears the owed read, so ExecRead moves on to the next characteristic.
        /// </summary>
        protected virtual void OnCharacteristicChanged(BluetoothHelper helper, byte[] data, BluetoothHelperCharacteristic characteristic) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            string servcUUID = characteristic.getService().ToUpper();
            string charcUUID = characteristic.getName().ToUpper();
            Debug.Log($" --1.7.5--  Update value for characteristic {charcUUID} of service {servcUUID} data: [{ParseHelper.ToHexStr(data) }]");

            for (int i = 0; i < ListUUIDInfo.Count; ++i) {
                if (charcUUID.Contains(ListUUIDInfo[i].charcUUID) && servcUUID.Contains(ListUUIDInfo[i].servcUUID)) {
                    if ((ListUUIDInfo[i].flag & FLAG_READ) == FLAG_READ) {
                        ListUUIDInfo[i].flag &= ~FLAG_READ;
                    }
                    if (ListUUIDInfo[i].callbackUpdateData != null)
                        ListUUIDInfo[i].callbackUpdateData(data);
                }
            }
        }

        protected virtual void OnServiceNotFound(BluetoothHelper helper, string service) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            Debug.Log("Service [" + service + "] not found");
        }

        protected virtual void OnCharacteristicNotFound(BluetoothHelper helper, string service, string characteristic) {
            if (_ct.IsCancellationRequested) {
                // cancel your async work.
                return;
            }
            Debug.Log("Characteristic [" + characteristic + "] of service [" + service + "] not found");
        }

        public void Close() {
            bleHelper.Close();
        }

        ~BLEDevices() {
            Debug.Log("Destroy device [" + fullName + "]");
        }

        private System.Threading.CancellationTokenSource _cts;
        private System.Threading.CancellationToken _ct;
        bool _disposed;
        public void Dispose() {
            Dispose(true);
        }
        /// <summary>
        /// Cancelling first makes any helper callback still in flight return early. Handlers are
        /// then detached before the helper is disposed, and _disposed makes repeated calls
        /// harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // dispose managed and unmanaged resources
            if (_disposed) {
                return;
            }
            // dispose managed resources
            if (disposing) {
                _cts.Cancel();
                _cts.Dispose();
                UnRegisterCallbacks();
                if (bleHelper != null) {
                    bleHelper.Dispose();
                }
            }
            // dispose unmanaged resources - not applicable
            _disposed = true;
        }
    }
    #endregion

    /// <summary>
    /// Holds every BLEDevices and runs them from the DeviceManagerHandle coroutine; other threads
    /// talk to it only through the queues and the static scan callbacks.
    /// </summary>
    public class BluetoothDevicesManager : IDisposable {
        public const int DEVICE_DISCONNECT = 0;
        public const int DEVICE_CONNECTING = 1;
        public const int DEVICE_CONNECTED = 2;

        public delegate void ConnEventFn(BLEDevices device);
        public event ConnEventFn OnConnectionChanged;

        /* EVENT Defined */

        const int APP_EVENT_NONE = 0;
        const int APP_EVENT_SCAN = 1;

        /// <summary>
        /// Set by ScanDevice and consumed by the coroutine on its next unlocked pass.
        /// </summary>
        int app_event = APP_EVENT_NONE;

        /* 1 for scanning device */

        struct DeviceMapping {
            public string name;
            public BLE_DEVICE type;
        }

        /* These are device mapping will be regiter, if GAP adv_name or broad data match one of it */
        DeviceMapping[] deviceMappings = {
            new DeviceMapping() { name = @"MINOURA", type = BLE_DEVICE.LSD9200 },
            new DeviceMapping() { name = @"KICKR SNAP", type = BLE_DEVICE.LSD9200 },
            new DeviceMapping() { name = @"OMVR", type = BLE_DEVICE.LSD9200 },

            new DeviceMapping() { name = @"BK6SC", type = BLE_DEVICE.BK6SC },
            new DeviceMapping() { name = @"Nordic_CSC", type = BLE_DEVICE.FTMS },

            new DeviceMapping() { name = "AFB6119", type = BLE_DEVICE.AFB6119 },
            new DeviceMapping() { name = "AFB6319", type = BLE_DEVICE.AFB6319 },
            new DeviceMapping() { name = "AFB6223", type = BLE_DEVICE.AFB6223 },
            new DeviceMapping() { name = "AFB2223A", type = BLE_DEVICE.AFB2223A },
            new DeviceMapping() { name = "AFB2223AG", type = BLE_DEVICE.AFB2223AG },
            new DeviceMapping() { name = "AFB2223AK", type = BLE_DEVICE.AFB2223AK },
        };

        /// <summary>
        /// Touched only inside the coroutine and the methods it calls, plus GetData, SetData,
        /// HasAFB6119 and Dispose.
        /// </summary>
        private List<BLEDevices> ListDevices = new List<BLEDevices>();

        /// <summary>
        /// Lets callers add or remove devices without touching ListDevices; the coroutine applies
        /// at most one of each per 0.1 s pass.
        /// </summary>
        System.Collections.Concurrent.ConcurrentQueue<BLEDevices> devicesAdd = new System.Collections.Concurrent.ConcurrentQueue<BLEDevices>();
        System.Collections.Concurrent.ConcurrentQueue<string> devicesRemove = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public BluetoothDevicesManager() {
        }

        /// <summary>
        /// Each of the six AFB names creates an AFB6119 and every other name an FTMS. The connect
        /// attempt starts at once, before the coroutine takes the device off the queue.
        /// </summary>
        public BLEDevices AddDevice(string name, bool autoConnect) {
            BLEDevices device = null;
            BLE_DEVICE bleType = BLE_DEVICE.NONE;

            foreach (var e in deviceMappings) {
                if (name.Contains(e.name)) {
                    bleType = e.type;
                    break;
                }
            }

            if (bleType == BLE_DEVICE.AFB6119 || bleType == BLE_DEVICE.AFB6319
            || bleType == BLE_DEVICE.AFB6223
            || bleType == BLE_DEVICE.AFB2223A
            || bleType == BLE_DEVICE.AFB2223AG
            || bleType == BLE_DEVICE.AFB2223AK
            ) {
                device = new AFB6119();
                device.SetDeviceName(name);
                device.Connect();
            }
            else {
                device = new FTMS();
                device.SetDeviceName(name);
                device.Connect();
            }
            if (device == null) {
                return null;
            }
            devicesAdd.Enqueue(device);

            return device;
        }

        /// <summary>
        /// Applied by the coroutine only on a pass where no device holds its lock.
        /// </summary>
        public void RemoveDevice(string name) {
            devicesRemove.Enqueue(name);
        }

        public delegate void ScanEndedFn(List<BluetoothDevice> devices);
        public delegate void ScanFoundDeviceFn(BluetoothDevice device);

        /// <summary>
        /// Static, so one pending scan request is shared by every manager instance.
        /// </summary>
        private static ScanEndedFn callbackScanEnded = null;
        private static ScanFoundDeviceFn callbackFoundDevice = null;

        /// <summary>
        /// Silently ignored while any device is connecting or scanning, in which case callback is
        /// never called.
        /// </summary>
        public void ScanDevice(ScanEndedFn callback, ScanFoundDeviceFn foundDeviceCallBack = null) {
            if (IsLock() == false) {
                app_event = APP_EVENT_SCAN;
                callbackScanEnded = callback;
                callbackFoundDevice = foundDeviceCallBack;
            }
        }

        private bool IsLock() {
            foreach (BLEDevices device in ListDevices) {
                if (device.IsLock() == true) return true;
            }
            return false;
        }

        /// <summary>
        /// True when the given name contains any scanned device name, the same substring rule the
        /// reconnect loop uses.
        /// </summary>
        private bool SearchDevice(string name, List<BluetoothDevice> devices) {
            foreach (BluetoothDevice device in devices) {
                if (name.Contains(device.DeviceName)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on the scanning device's callback path and only queues the result, so
        /// callbackFoundDevice fires on the coroutine, one device per pass.
        /// </summary>
        private void OnFoundedDevice(BluetoothDevice bluetoothDevice) {
            if (foundedDevices == null)
                foundedDevices = new System.Collections.Concurrent.ConcurrentQueue<BluetoothDevice>();
            foundedDevices.Enqueue(bluetoothDevice);
        }

        System.Collections.Concurrent.ConcurrentQueue<BluetoothDevice> foundedDevices = new System.Collections.Concurrent.ConcurrentQueue<BluetoothDevice>();

        /// <summary>
        /// Unity coroutine that never ends and must be started once to make the manager work. Each
        /// pass waits 0.1 s, then forwards one found device, adopts one queued device and reports
        /// status changes. If no device is locked, it goes on to scan requests, scan results, one
        /// removal, one reconnect, reads and commands.
        /// </summary>
        public IEnumerator DeviceManagerHandle() {
            // Last status reported per device name; -1 marks a device whose first connect has not
            // been reported yet.
            var connStatus = new Dictionary<string, int>();
            BluetoothHelper.BLE = true;
            // Unnamed device used as the scanner until another device is added. Its empty name
            // keeps it out of status reports and reconnects.
            var defaultDevice = new BLEDevices();
            ListDevices.Add(defaultDevice);
            while (true) {
                yield return new WaitForSeconds(0.1f);
                if (foundedDevices.TryDequeue(out var foundedDevice)) {
                    callbackFoundDevice?.Invoke(foundedDevice);
                }
                // Add new device to handle
                if (devicesAdd.TryDequeue(out var deviceAdd)) {
                    // Names must be unique. A duplicate is dropped, and its stored status is reset
                    // to 0 so the existing device's current status is reported again whenever it
                    // is not 0.
                    bool foundDevice = false;
                    foreach (var deviceExist in ListDevices) {
                        if (deviceExist.GetDeviceName() == deviceAdd.GetDeviceName()) {
                            // device is exist
                            foundDevice = true;
                            Debug.Log($"Device {deviceExist.GetDeviceName()} exist");
                            connStatus[deviceAdd.GetDeviceName()] = DEVICE_DISCONNECT;
                            break;
                        }
                    }
                    if (foundDevice == false) {
                        ListDevices.Add(deviceAdd);
                        connStatus[deviceAdd.GetDeviceName()] = -1;
                    }
                }
                // check connected status
                foreach (BLEDevices device in ListDevices) {
                    // Fires OnConnectionChanged only when the reported status differs from the
                    // stored one. Example: stored 2 and current 0 raises the event once, then
                    // stores 0.
                    if (device.GetDeviceName() != "" && connStatus[device.GetDeviceName()] != device.GetConnStatus()) {
                        if (connStatus[device.GetDeviceName()] == -1) {
                            // A new device is first reported only when connected and unlocked, so
                            // failed or pending first attempts stay silent.
                            if (device.GetConnStatus() == DEVICE_CONNECTED && !device.Islock) {
                                OnConnectionChanged?.Invoke(device);
                                Debug.Log($"new device connected: {device.GetDeviceName()}");
                                connStatus[device.GetDeviceName()] = device.GetConnStatus();
                            }
                        }
                        else {
                            OnConnectionChanged?.Invoke(device);
                            connStatus[device.GetDeviceName()] = device.GetConnStatus();

                            Debug.Log($"OnConnectionChanged: {device.GetDeviceName()} - device connnect status: {device.GetConnStatus()}");
                        }
                    }
                }

                // Everything below starts scans, connects or requests, so it waits until no device
                // is busy.
                if (IsLock()) {
                    continue;
                }

                if (app_event == APP_EVENT_SCAN && ListDevices.Count > 0) {
                    Debug.Log($"APP_EVENT_SCAN: {ListDevices.Count}");

                    // The most recently added device scans. Its lock then holds back the following
                    // passes until the scan ends.
                    ListDevices[ListDevices.Count - 1].Scan();

                    if (ListDevices[ListDevices.Count - 1].OnFoundedDevice == null) {
                        ListDevices[ListDevices.Count - 1].OnFoundedDevice += OnFoundedDevice;
                    }

                    app_event = APP_EVENT_NONE;

                    continue;
                }
                // Reached on the first unlocked pass after the scan. If the scan failed to start,
                // this delivers whatever the shared list already held.
                if (callbackScanEnded != null) {
                    {
                        // Hides devices BLEManager already lists as connected, matched by exact
                        // name.
                        List<BluetoothDevice> devices = BLEDevices.GetScanResult()
                            .Where(x => !SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Exists(y => y.deviceName == x.DeviceName))
                            .ToList();
                        callbackScanEnded(devices);
                    }

                    callbackScanEnded = null;
                    callbackFoundDevice = null;
                }
                // Looks up the first device with that name and does nothing if none matches. The
                // event fires before removal so listeners still see the device.
                if (devicesRemove.TryDequeue(out string mname)) {
                    int index = 0;
                    bool found = false;
                    foreach (BLEDevices device in ListDevices) {
                        if (device.GetDeviceName() == mname) {
                            Debug.Log($"devicesRemove: {device.GetDeviceName()}");
                            found = true;
                            break;
                        }
                        index++;
                    }
                    if (found == true) {
                        Debug.Log($"Remove device {ListDevices[index].GetDeviceName()}");
                        if (ListDevices[index].DeviceInfo != null) {
                            BluetoothHelper.RemovePushedDevice(ListDevices[index].DeviceInfo.DeviceID);
                        }

                        ListDevices[index].Disconnect();
                        OnConnectionChanged?.Invoke(ListDevices[index]);

                        ListDevices.RemoveAt(index);
                    }
                }

                // Handles at most one reconnecting device per pass. With no scan results it
                // rescans and stops, or moves on to the next device when the rescan is throttled.
                foreach (BLEDevices device in ListDevices) {

                    if (device.WantConnect()) {
                        Debug.Log($"Reconnect");
                        List<BluetoothDevice> devices = BLEDevices.GetScanResult();
                        if (devices.Count == 0) {
                            if (device.Rescan()) {
                                break;
                            }
                            continue;
                        }

                        // Substring match, so every result whose name appears inside the stored
                        // name triggers a Connect. Calls after the first return false because the
                        // status is no longer disconnected.
                        foreach (BluetoothDevice d in devices) {
                            if (device.GetDeviceName().Contains(d.DeviceName)) {
                                device.Connect();
                                device.DeviceInfo = d;
                            }
                        }
                        break;
                    }

                }

                // The 0.1 s pause after each issued read or write spaces out requests between
                // devices.
                foreach (BLEDevices device in ListDevices) {
                    if (device.ExecRead()) {
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                foreach (BLEDevices device in ListDevices) {
                    if (device.ExecCommand()) {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
        }

        /* Data exchange format */
        // 00:11:22:33:44:55, speed:xxx, pulse:xxx,power:xxx, cadence:(0,70) | 00:11:22:33:44:55, speed:xxx, pulse:xxx,power:xxx, cadence:(0,70)

        public string GetData() {

            string result = "";

            foreach (BLEDevices device in ListDevices) {
                Debug.Log($"GetConnStatus: {device.GetDeviceName()} - {device.GetConnStatus()}  - status = {device.CONN_STATUS}");
                if (device.GetConnStatus() == BluetoothDevicesManager.DEVICE_CONNECTED) {
                    if (device.GetDeviceType() == BLE_DEVICE.FTMS) {
                        FTMS ftms = (FTMS)device;
                        result += ftms.GetData();
                        result += ",";
                    }
                    else if (device.GetDeviceType() == BLE_DEVICE.AFB6119) {
                        AFB6119 ftms = (AFB6119)device;
                        result += ftms.GetData();
                        result += ",";
                    }
                }
            }
            if (result.Length > 0)
                result = result.Remove(result.Length - 1);

            return "[" + result + "]";
        }

        /// <summary>
        /// Passes the same string to every connected device whose type is AFB6119; other types
        /// ignore it.
        /// </summary>
        public void SetData(string data) {
            foreach (BLEDevices device in ListDevices) {
                if (device.GetConnStatus() == BluetoothDevicesManager.DEVICE_CONNECTED) {
                    if (device.GetDeviceType() == BLE_DEVICE.FTMS) {
                        // We dont process on FTMS
                    }
                    else if (device.GetDeviceType() == BLE_DEVICE.AFB6119) {
                        AFB6119 ftms = (AFB6119)device;
                        ftms.SetData(data);
                    }
                }
            }
        }

        /// <summary>
        /// Checks types only, so a disconnected AFB6119 also counts.
        /// </summary>
        public bool HasAFB6119() {
            foreach (BLEDevices device in ListDevices) {
                if (device.GetDeviceType() == BLE_DEVICE.AFB6119) {
                    return true;
                }
            }
            return false;
        }

        private bool _disposed;
        public void Dispose() {
            Dispose(true);
        }
        /// <summary>
        /// Disposes every device, including the default scanner; the flag makes repeated calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // dispose managed and unmanaged resources
            if (_disposed) {
                return;
            }
            // dispose managed resources
            if (disposing) {
                foreach (BLEDevices device in ListDevices) {
                    device.Dispose();
                }
            }
            // dispose unmanaged resources - not applicable
            _disposed = true;
        }

        /// <summary>
        /// Closes only the first listed device, which is the default scanner once the coroutine has
        /// started; the catch only logs failures.
        /// </summary>
        ~BluetoothDevicesManager() {
            if (ListDevices.Count > 0) {
                try {
                    ListDevices[0].Close();
                }
                catch (System.NullReferenceException err) {
                    Debug.Log("Thread or object never initialized\r\n" + err);
                }
            }
        }
    }
}
