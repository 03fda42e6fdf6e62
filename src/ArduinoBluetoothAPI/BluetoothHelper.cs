/*
 * Wraps a native BLE layer (Impl) for Unity: it scans for nearby devices, resolves one device by
 * name or id, discovers its services and characteristics, subscribes to them, queues writes and
 * reports notifications through events. Helpers are kept in a static dictionary keyed by a growing
 * index. The found-device list, the send queue and the worker threads are static and shared by
 * every helper. On Android, scanning, connecting and data sync run as coroutines hosted by
 * BLEManager; on other platforms they run on background threads. Connect only succeeds for a
 * device already present in listDevices, which a scan or FeedDevice must fill first.
 */
using MacOSBluetooth;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ArduinoBluetoothAPI;
using UnityEngine;
using ZalmeTix;
using ArduinoBluetoothAPI.Enums;

namespace ArduinoBluetoothAPI
{

    /// <summary>
    /// Implements IDisposable, but Dispose ends in Close, which quits the native layer and aborts
    /// the static threads, so disposing one helper affects every other helper too.
    /// </summary>
    public class BluetoothHelper : IDisposable
    {
        /// <summary>
        /// Every event passes the helper that raised it. Connect and the scan loops look that
        /// helper up again in instances through instanceIndex instead of passing this.
        /// </summary>
        public delegate void BluetoothEvents(BluetoothHelper helper);
        public delegate void BluetoothScanEvents(BluetoothHelper helper, LinkedList<BluetoothDevice> nearbyDevices);
        public delegate void BluetoothScanDeviceEvent(BluetoothHelper helper, BluetoothDevice nearbyDevice);
        public delegate void BluetoothFoundDeviceEvents(BluetoothHelper helper, BluetoothDevice device);
        /// <summary>
        /// value is a fresh array holding exactly result.size bytes from the polled packet.
        /// characteristic is built from the polled uuids, not looked up in deviceServices.
        /// </summary>
        public delegate void BluetoothLEDataEvent(BluetoothHelper helper, byte[] value, BluetoothHelperCharacteristic characteristic);
        public delegate void BluetoothServiceEvent(BluetoothHelper helper, string service);
        public delegate void BluetoothCharacteristicEvent(BluetoothHelper helper, string service, string characteristic);
        public delegate void BluetoothDescriptorEvent(BluetoothHelper helper, string service, string characteristic, string descriptor);

        public static bool BLE = false;

        /// <summary>
        /// Shared list of found devices. Connect matches names and ids against it. Each
        /// ScanNearbyDevices pass first prunes it to devices that BLEManager lists as connected,
        /// then appends new finds.
        /// </summary>
        private static LinkedList<BluetoothDevice> listDevices = new LinkedList<BluetoothDevice>();

        /// <summary>
        /// Ids seen by the current thread or coroutine scan. It is cleared at scan start, so when
        /// an id is first seen again its name and connectable state are reset.
        /// </summary>
        private static List<string> deviceIds = new List<string>();

        private static Dictionary<string, string> deviceName = new Dictionary<string, string>();

        private static Dictionary<string, bool> deviceIsConnectable = new Dictionary<string, bool>();

        /// <summary>
        /// Set only together with a name update. So any id whose name became non-empty during this
        /// scan also has an entry here, which the device creation in the scan loop relies on.
        /// </summary>
        private static Dictionary<string, ushort> deviceAppearance = new Dictionary<string, ushort>();

        /// <summary>
        /// A device is added to listDevices only once it has an entry here. This dictionary is not
        /// cleared at scan start, so an RSSI from an earlier scan still counts.
        /// </summary>
        private static Dictionary<string, int> deviceRSSI = new Dictionary<string, int>();

        /// <summary>
        /// Optional per id. When an entry is missing, the created device gets an empty service
        /// string.
        /// </summary>
        private static Dictionary<string, string> deviceSServc = new Dictionary<string, string>();

        /// <summary>
        /// Class instancing
        /// </summary>
        protected static Dictionary<int, BluetoothHelper> instances = new Dictionary<int, BluetoothHelper>();
        /// <summary>
        /// Next key for instances. It only grows, so keys are never reused, even after Disconnect
        /// removes an entry.
        /// </summary>
        protected static int numbInstances = 0;
        /// <summary>
        /// Key of this helper in instances. Events raised through instances[instanceIndex] throw
        /// KeyNotFoundException once Disconnect has removed the entry.
        /// </summary>
        private int instanceIndex;


        /// <summary>
        /// Threads responsible for connections and commucations with BLE devices.
        /// </summary>
        private static Thread scanThread;               //scan nearby devices thread
        /// <summary>
        /// Static, so only one connect thread exists across all helpers. While it is non-null,
        /// Connect on any helper throws.
        /// </summary>
        private static Thread connectThread;            //connection thread
        /// <summary>
        /// Created once, by the first helper built off Android, and it serves every helper.
        /// </summary>
        private static Thread syncDataThread;    //data reception thread


        /// <summary>
        /// Queue of the messages to send.
        /// </summary>
        private static ConcurrentQueue<BLEData> sendQueue = new ConcurrentQueue<BLEData>();

        /// <summary>
        /// Events
        /// </summary>
        public event BluetoothEvents OnDataReceived;
        public event BluetoothEvents OnConnectionFailed;
        public event BluetoothEvents OnConnected;
        /// <summary>
        /// Raised by the sync loop when the polled status differs from isConnected, and also by
        /// Disconnect.
        /// </summary>
        public event BluetoothEvents OnConnectionChanged;
        public event BluetoothDescriptorEvent OnDescriptorNotFound;
        /// <summary>
        /// Raised during connect when a name match supplies the missing device id.
        /// </summary>
        public event BluetoothFoundDeviceEvents OnFoundDevice;
        public event BluetoothScanEvents OnScanEnded;
        /// <summary>
        /// Raised once for each device appended to listDevices by ScanNearbyDevices or its
        /// coroutine. ScanDevicesAsync yields its devices instead of raising this.
        /// </summary>
        public event BluetoothScanDeviceEvent OnScanFoundedDevice;
        public event BluetoothLEDataEvent OnCharacteristicChanged;
        public event BluetoothServiceEvent OnServiceNotFound;
        public event BluetoothCharacteristicEvent OnCharacteristicNotFound;

        /// <summary>
        /// Device information
        /// </summary>
        private BluetoothDevice device = new BluetoothDevice();
        /// <summary>
        /// Written by the sync loop from Impl.IsConnected, and cleared by Disconnect and Close.
        /// When it is already true, Connect reports OnConnected without running discovery.
        /// </summary>
        protected bool isConnected = false;
        /// <summary>
        /// Passed to Impl.ScanServices when discovery starts, so it must be set before Connect.
        /// </summary>
        protected bool flagPair = false;

        /// <summary>
        /// Shared stop flag for the thread scan and the coroutine scan. StopScan clears it, and the
        /// running loop breaks at its next poll.
        /// </summary>
        private static bool flagScan = false;

        /// <summary>
        /// Services of BLE devices and characteristics.
        /// </summary>
        private List<BluetoothHelperService> deviceServices = new List<BluetoothHelperService>();
        /// <summary>
        /// Characteristics to subscribe during discovery. They are matched by substring, so a short
        /// uuid fragment can match a full discovered uuid.
        /// </summary>
        private List<BluetoothHelperCharacteristic> userSubscribeCharacteristic = new List<BluetoothHelperCharacteristic>();

        /// <summary>
        /// Each construction calls Impl.Init. On Android every new helper starts its own
        /// SyncDataAndroid coroutine, so N helpers run N sync loops over the same static queue. Off
        /// Android the sync thread is started only once.
        /// </summary>
        protected internal BluetoothHelper()
        {
            // This token is checked by this helper's scan, connect and sync loops, and cancelling
            // it stops them.
            _cts = new CancellationTokenSource();
            _ct = _cts.Token;
            Debug.Log("BluetoothHelper: " + numbInstances);
            Impl.Init();
            if (Application.platform == RuntimePlatform.Android)
            {
                // A coroutine needs a MonoBehaviour host. BLEManager's singleton runs this loop on
                // Unity's main thread.
                SingletonMonoBehaviour<BLEManager>.Instance.StartCoroutine(SyncDataAndroid());
            }
            else
            {
                if (syncDataThread == null)
                {
                    // The static thread runs SyncData bound to the helper that created it, so it
                    // watches only that helper's token.
                    syncDataThread = new Thread(SyncData) { IsBackground = true };
                    syncDataThread.Start();
                }
            }
        }

        /// <summary>
        /// instancing a new BluetoothHelper or returning the same.
        /// </summary>
        /// <returns>BluetoothHelper instance</returns>
        public static BluetoothHelper GetInstance(string deviceName = null)
        {
            foreach (var item in instances)
            {
                if (item.Value.getDeviceName() == deviceName)
                {
                    return item.Value;
                }
            }
            return GetNewInstance(deviceName);
        }

        /// <summary>
        /// Returns null for an index that was removed by Disconnect or never used.
        /// </summary>
        public static BluetoothHelper GetInstanceById(int id)
        {
            foreach (var item in instances)
            {
                if (item.Key == id)
                {
                    return item.Value;
                }
            }
            return null;
        }


        /// <summary>
        /// Always create a new instance
        /// </summary>
        /// <returns>BluetoothHelper instance</returns>
        public static BluetoothHelper GetNewInstance(string deviceName = null)
        {
            // The index is captured before construction. For example, with numbInstances = 2 the
            // helper is stored under key 2 and the counter becomes 3.
            int count = numbInstances;
            BluetoothHelper instance = new BluetoothHelper();
            instance.setDeviceName(deviceName);
            instance.setInstanceIndex(count);
            instances.Add(count, instance);
            numbInstances++;
            return instances[count];
        }

        protected void setInstanceIndex(int index)
        {
            instanceIndex = index;
        }

        public void setDeviceAddress(string deviceAddress)
        {
            device.DeviceAddress = deviceAddress;
        }

        public void setDeviceName(string deviceName)
        {
            device.DeviceName = deviceName;
        }

        public void setDeviceId(string deviceId)
        {
            device.DeviceID = deviceId;
        }

        public string getDeviceAddress()
        {
            return device.DeviceAddress;
        }

        public string getDeviceName()
        {
            return device.DeviceName;
        }

        public string getDeviceId()
        {
            return device.DeviceID;
        }

        /// <summary>
        /// GenericCategory is copied from the matched list entry when Connect resolves a device by
        /// name.
        /// </summary>
        public string getCategory()
        {
            return device.Category;
        }

        public string getGenericCategory()
        {
            return device.GenericCategory;
        }

        public void setPairFlag(bool pair)
        {
            flagPair = pair;
        }


        public bool IsConnected()
        {
            return isConnected;
        }

        /// <summary>
        /// Returns a new, empty list on each call.
        /// </summary>
        public LinkedList<BluetoothDevice> getPairedDevicesList()
        {
            return new LinkedList<BluetoothDevice>();
        }

        /// <summary>
        /// Returns the live list. Connect clears it and refills it during discovery, and
        /// WriteCharacteristic searches it.
        /// </summary>
        public List<BluetoothHelperService> getGattServices()
        {
            return deviceServices;
        }

        public static void ClearListDevices()
        {
            listDevices.Clear();
        }

        /// <summary>
        /// Lets a caller add a device it learned of elsewhere, so Connect can match it without a
        /// scan.
        /// </summary>
        public static void FeedDevice(BluetoothDevice device)
        {
            listDevices.AddLast(device);
        }

        public static void RemoveDevice(BluetoothDevice device)
        {
            listDevices.Remove(device);
        }

        /// <summary>
        /// Takes the device out of the dedupe set. A running ScanDevicesAsync then enqueues it
        /// again at its next update that meets the push conditions.
        /// </summary>
        public static void RemovePushedDevice(string deviceId)
        {
            Debug.Log("RemovePushedDevice: " + deviceId);
            lock (_lock)
            {
                _pushedDevices.RemoveWhere(x => x.DeviceID == deviceId);
            }
        }

        /// <summary>
        /// Returns the first listed device with the same id, or null.
        /// </summary>
        public static BluetoothDevice CheckDeviceWithSameIdExist(BluetoothDevice device)
        {
            return listDevices.FirstOrDefault(item => item.DeviceID == device.DeviceID);
        }

        /// <summary>
        /// Async stream of scanned devices. The native scan runs on a thread-pool task that fills a
        /// queue, while the enumerator drains that queue and yields with Task.Yield between empty
        /// checks. Cancelling the token ends both sides, and the task's finally stops the native
        /// scan. Within one call, each device is yielded at most once unless RemovePushedDevice
        /// releases it.
        /// </summary>
        public static async IAsyncEnumerable<BluetoothDevice> ScanDevicesAsync([EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // Handoff between the scan task and the enumerator. It is a ConcurrentQueue because
            // the two sides run on different threads.
            var bluetoothDevices = new ConcurrentQueue<BluetoothDevice>();
            // Shows one popup if Bluetooth is off. The loop below then waits for it to turn on.
            if (!Impl.IsBluetoothOn())
            {
                UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "Bluetoothの接続が確認できません。端末のBluetoothの状態を確認して再度お試しください。", null)
                    .SetTitle("接続状態(ON/OFF)を確認");
            }
            // Polls, yielding between checks, until Bluetooth is on. Cancelling during this wait
            // ends the stream with no devices.
            while (!Impl.IsBluetoothOn())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    yield break;
                }

                await Task.Yield();
            }

            // Empties the shared listDevices that Connect matches against. This method does not
            // refill it.
            ClearListDevices();
            // Not awaited. The task keeps running until the token is cancelled, independently of
            // how far the caller has enumerated.
            Task.Run(() =>
            {
                try
                {
                    Debug.LogError($"ScanAsync Inner: IsCancellationRequested {cancellationToken.IsCancellationRequested}");
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // Per-id device objects that gather field updates across polls.
                        var deviceMap = new Dictionary<string, BluetoothDevice>();
                        lock (_lock)
                        {
                            // The dedupe set is cleared under _lock, which RemovePushedDevice also
                            // takes.
                            _pushedDevices.Clear();
                        }
                        Impl.StartDeviceScan();
                        while (!cancellationToken.IsCancellationRequested)
                        {
                            // Skips FINISHED polls and updates without an id. The inner loop only
                            // ends on cancellation, sleeping 1 ms per poll.
                            if (Impl.PollDevice(out DeviceUpdate res, true) != ScanStatus.FINISHED && !string.IsNullOrEmpty(res.id))
                            {
                                try
                                {
                                    if (!deviceMap.ContainsKey(res.id))
                                    {
                                        // The first sighting of an id creates the entry from that
                                        // update's fields. Later updates change only the fields
                                        // flagged as updated.
                                        deviceMap[res.id] = new BluetoothDevice(res.name, res.id, res.appearance, res.rssi, res.srvc);
                                    }
                                    var device = deviceMap[res.id];

                                    // RSSI is refreshed even after the device was pushed, but the
                                    // copy already queued does not change.
                                    if (res.isRssiUpdated)
                                    {
                                        device.Rssi = res.rssi;
                                    }

                                    lock (_lock)
                                    {
                                        // Once a device is pushed, its name, connectable and
                                        // service updates are ignored.
                                        if (!_pushedDevices.Contains(device))
                                        {
                                            if (res.isNameUpdated)
                                            {
                                                device.DeviceName = res.name;
                                                device.Appearance = res.appearance;
                                            }

                                            if (res.isConnectableUpdated)
                                            {
                                                device.Connectable = res.isConnectable;
                                            }

                                            // Blank or whitespace service strings are ignored
                                            // here, so an earlier service value survives.
                                            if (res.isServiceUpdated && !string.IsNullOrWhiteSpace(res.srvc))
                                            {
                                                device.Srvc = res.srvc;
                                            }
                                            // A device is pushed only when it is connectable and
                                            // has an id, a name and a service. For example, an
                                            // update carrying only a name waits until later
                                            // updates set connectable and the service.
                                            if (device.Connectable && !string.IsNullOrEmpty(device.DeviceID) && !string.IsNullOrEmpty(device.DeviceName) && !string.IsNullOrEmpty(device.Srvc))
                                            {
                                                _pushedDevices.Add(device);
                                                // Enqueues a copy, so later RSSI changes to the map
                                                // entry never reach the consumer. DeviceAddress is
                                                // derived from the id by
                                                // MacOSBle.ConvertUuidToMacAddress.
                                                bluetoothDevices.Enqueue(
                                                    new BluetoothDevice
                                                    {
                                                        DeviceID = device.DeviceID,
                                                        DeviceName = device.DeviceName,
                                                        DeviceAddress = MacOSBle.ConvertUuidToMacAddress(device.DeviceID),
                                                        GenericCategory = device.GenericCategory,
                                                        Rssi = device.Rssi,
                                                        Srvc = device.Srvc,
                                                        Appearance = device.Appearance
                                                    });
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Debug.Log(e);
                                }
                            }

                            // The 1 ms sleep keeps the poll loop from spinning at full speed.
                            Thread.Sleep(1);
                        }

                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                finally
                {
                    Debug.LogError("Stop device scan");
                    // Runs on cancellation or on any exception, so the native scan is stopped
                    // whichever way the task ends.
                    Impl.StopDeviceScan();
                }
            });

            // Hands out one device per pass. When the queue is empty it yields so the caller's
            // context keeps running.
            while (true)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    yield break;
                }
                else
                {
                    if (bluetoothDevices.TryDequeue(out var device))
                    {
                        yield return device;
                    }
                    else
                    {
                        await Task.Yield();
                    }

                }
            }
        }

        /// <summary>
        /// Same scan loop as the task inside ScanDevicesAsync, but it awaits Task.Yield instead of
        /// sleeping. It also logs named updates, applies blank service updates, and sets
        /// DeviceAddress to the raw id.
        /// </summary>
        private static async Task ScanAsync(ConcurrentQueue<BluetoothDevice> bluetoothDevices, CancellationToken cancellationToken = default)
        {
            try
            {
                Debug.LogError("ScanAsync Inner");
                while (!cancellationToken.IsCancellationRequested)
                {
                    var deviceMap = new Dictionary<string, BluetoothDevice>();
                    lock (_lock)
                    {
                        _pushedDevices.Clear();
                    }
                    Impl.StartDeviceScan();
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // A FINISHED poll only skips processing; the loop goes on until
                        // cancellation.
                        if (Impl.PollDevice(out DeviceUpdate res, true) != ScanStatus.FINISHED)
                        {
                            if (!string.IsNullOrEmpty(res.name))
                            {
                                Debug.LogError($"ScanAsync - Device name O: {res.name}, {res.id}, {res.rssi}, {res.isConnectable}");
                            }
                            if (!string.IsNullOrEmpty(res.id))
                            {
                                try
                                {
                                    if (!deviceMap.ContainsKey(res.id))
                                    {
                                        deviceMap[res.id] = new BluetoothDevice(res.name, res.id, res.appearance, res.rssi, res.srvc);
                                    }
                                    var device = deviceMap[res.id];

                                    if (res.isRssiUpdated)
                                    {
                                        device.Rssi = res.rssi;
                                    }

                                    lock (_lock)
                                    {
                                        if (!_pushedDevices.Contains(device))
                                        {
                                            if (res.isNameUpdated)
                                            {
                                                device.DeviceName = res.name;
                                                device.Appearance = res.appearance;
                                            }

                                            if (res.isConnectableUpdated)
                                            {
                                                device.Connectable = res.isConnectable;
                                            }

                                            // There is no blank check here, so a blank service
                                            // update replaces an earlier value and blocks the push
                                            // until a non-empty one arrives.
                                            if (res.isServiceUpdated)
                                            {
                                                device.Srvc = res.srvc;
                                            }
                                            if (device.Connectable && !string.IsNullOrEmpty(device.DeviceID) && !string.IsNullOrEmpty(device.DeviceName) && !string.IsNullOrEmpty(device.Srvc))
                                            {
                                                _pushedDevices.Add(device);
                                                // DeviceAddress here is the id itself, not a
                                                // converted address.
                                                bluetoothDevices.Enqueue(
                                                    new BluetoothDevice
                                                    {
                                                        DeviceID = device.DeviceID,
                                                        DeviceName = device.DeviceName,
                                                        DeviceAddress = device.DeviceID,
                                                        GenericCategory = device.GenericCategory,
                                                        Rssi = device.Rssi,
                                                        Srvc = device.Srvc,
                                                        Appearance = device.Appearance
                                                    });
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Debug.Log(e);
                                }
                            }
                        }

                        await Task.Yield();
                    }

                    await Task.Yield();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                Debug.LogError("Stop device scan");
                Impl.StopDeviceScan();
            }
        }

        /// <summary>
        /// Thread-based scan that lasts at most 15 seconds. It fills listDevices, raises
        /// OnScanFoundedDevice for each new named, connectable device, then raises OnScanEnded.
        /// Returns false if Bluetooth is off, and true once the thread has started. Errors inside
        /// the scan surface on that thread, not to the caller.
        /// </summary>
        public bool ScanNearbyDevices()
        {
            // Blocks a restart from inside a callback of this scan, since the running thread still
            // holds scanThread.
            if (scanThread == Thread.CurrentThread)
            {
                throw new InvalidOperationException("a new scan can not be started from a callback of the previous scan");
            }

            // scanThread is static, so a scan started by any helper blocks this one until that
            // thread clears the field.
            if (scanThread != null)
            {
                throw new InvalidOperationException("the old scan is still running");
            }

            if (Impl.IsBluetoothOn() == false)
            {
                Debug.Log("Bluetooth is OFF " + GetError());
                return false;
            }

            scanThread = new Thread(() =>
            {
                flagScan = true;
                try
                {
                    Impl.StartDeviceScan();
                }
                catch (Exception)
                {
                    flagScan = false;
                    scanThread = null;
                    // Thrown on the scan thread, not to the caller. scanThread is cleared first so
                    // a later scan can start.
                    throw new InvalidOperationException("Start scan error, maybe bluetooth off ?");
                }

                DeviceUpdate res = new DeviceUpdate();
                // Deadline in milliseconds. Ticks are 100 ns, so Ticks / 10000 gives ms, and 15 *
                // 1000 adds 15 s. For example, a start at 1,000,000 ms stops once the clock passes
                // 1,015,000 ms.
                long end_time = DateTime.Now.Ticks / 10000 + 15 * 1000;
                // Per-scan reset. deviceName entries are reset lazily, when an id is first seen
                // below.
                deviceIds.Clear();
                deviceIsConnectable.Clear();
                deviceAppearance.Clear();

                // Keeps only listed devices whose address appears in BLEManager's
                // connectedDevices. Unconnected devices from earlier scans are dropped and can be
                // reported again.
                if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null)
                    listDevices = new LinkedList<BluetoothDevice>(listDevices.Where(x => SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Exists(y => y.deviceAddress == x.DeviceAddress)).ToList());

                while (Impl.PollDevice(out res, true) != ScanStatus.FINISHED)
                {
                    if (_ct.IsCancellationRequested)
                    {
                        // On cancellation this returns without raising OnScanEnded and without
                        // clearing scanThread or flagScan.
                        return;
                    }

                    long t = DateTime.Now.Ticks / 10000;
                    // StopScan or the deadline breaks the loop, and execution falls through to
                    // OnScanEnded.
                    if (flagScan == false || end_time < t)
                    {
                        break;
                    }

                    // Updates carrying the sentinel id "unkowned" are ignored.
                    if (res.id != "unkowned")
                    {
                        // First sighting in this scan: name is reset to empty and connectable to
                        // false until updates set them.
                        if (!deviceIds.Contains(res.id))
                        {
                            deviceIds.Add(res.id);
                            deviceName[res.id] = "";
                            deviceIsConnectable[res.id] = false;
                        }

                        // A service update alone does not set needUpdate, so a device can only be
                        // added on a name, connectable or RSSI update.
                        bool needUpdate = false;
                        if (res.isNameUpdated)
                        {
                            deviceName[res.id] = res.name;
                            deviceAppearance[res.id] = res.appearance;
                            needUpdate = true;
                        }
                        if (res.isConnectableUpdated)
                        {
                            deviceIsConnectable[res.id] = res.isConnectable;
                            needUpdate = true;
                        }
                        if (res.isRssiUpdated)
                        {
                            deviceRSSI[res.id] = res.rssi;
                            needUpdate = true;
                        }
                        if (res.isServiceUpdated)
                        {
                            deviceSServc[res.id] = res.srvc;
                        }

                        if (needUpdate)
                        {
                            string deviceId = res.id;
                            // Needs a non-empty name and connectable = true. For example, with the
                            // name in one poll and connectable in a later one, the device is added
                            // on the later poll, provided an RSSI is stored.
                            if (deviceName[res.id] != string.Empty && deviceIsConnectable[deviceId])
                            {
                                {
                                    // Skips ids already listed, so each id is reported at most
                                    // once while it stays in listDevices.
                                    bool existing = listDevices.Any(device => device.DeviceID == deviceId);
                                    if (!existing)
                                    {
                                        if (deviceRSSI.ContainsKey(deviceId))
                                        {
                                            Debug.Log("Service " + (deviceSServc.ContainsKey(deviceId) ? deviceSServc[deviceId] : ""));
                                            // deviceAppearance has this key, because a non-empty
                                            // name in this scan implies a name update, and that
                                            // update also stored the appearance.
                                            BluetoothDevice br = new BluetoothDevice(deviceName[deviceId], deviceId, deviceAppearance[deviceId], deviceRSSI[deviceId], deviceSServc.ContainsKey(deviceId) ? deviceSServc[deviceId] : "");
                                            Debug.Log("Device: " + br.DeviceName + ", mac " + br.DeviceAddress + ", rssi: " + (br.Rssi) + " ,category: " + br.Category + ", generic: " + br.GenericCategory);
                                            listDevices.AddLast(br);
                                            // Handlers run on the scan thread, not on Unity's main
                                            // thread.
                                            OnScanFoundedDevice?.Invoke(instances[instanceIndex], br);
                                        }
                                    }
                                }
                            }
                        }
                    }


                }

                flagScan = false;
                // Handlers receive the shared listDevices itself, including devices kept from
                // earlier scans.
                OnScanEnded?.Invoke(instances[instanceIndex], listDevices);
                // Cleared last, so an OnScanEnded handler that calls ScanNearbyDevices still hits
                // the first guard.
                scanThread = null;
            }) { IsBackground = true };
            scanThread.Start();
            return true;
        }

        /// <summary>
        /// Same Bluetooth check as ScanNearbyDevices, then runs the scan as a coroutine. It does
        /// not check or set scanThread.
        /// </summary>
        public bool ScanNearbyDevicesOnAndroid()
        {
            if (Impl.IsBluetoothOn() == false)
            {
                Debug.Log("Bluetooth is OFF " + GetError());
                return false;
            }
            SingletonMonoBehaviour<BLEManager>.Instance.StartCoroutine(ScanNearbyDevicesCoroutine());

            return true;
        }

        /// <summary>
        /// Coroutine form of the thread scan: one poll per frame, the same 15 s deadline and the
        /// same filtering. It calls StopScan before raising OnScanEnded.
        /// </summary>
        public IEnumerator ScanNearbyDevicesCoroutine()
        {
            flagScan = true;
            try
            {
                Impl.StartDeviceScan();
            }
            catch (Exception e)
            {
                // An exception thrown from a coroutine step goes to Unity's coroutine runner and
                // ends the coroutine.
                throw new InvalidOperationException("Start scan error, maybe bluetooth off ? " + e.Message);
            }

            DeviceUpdate res = new DeviceUpdate();
            long end_time = DateTime.Now.Ticks / 10000 + 15 * 1000;
            deviceIds.Clear();
            deviceIsConnectable.Clear();
            deviceAppearance.Clear();

            if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null)
                listDevices = new LinkedList<BluetoothDevice>(listDevices.Where(x => SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Exists(y => y.deviceAddress == x.DeviceAddress)).ToList());

            while (Impl.PollDevice(out res, true) != ScanStatus.FINISHED)
            {
                if (_ct.IsCancellationRequested)
                {
                    yield break;
                }

                // Waits one frame after each poll, before handling it, so at most one update is
                // processed per frame.
                yield return null;
                long t = DateTime.Now.Ticks / 10000;
                if (flagScan == false || end_time < t)
                {
                    break;
                }

                {
                    if (res.id != "unkowned")
                    {
                        Debug.Log($"deivce name: {res.name} - deviceRSSI: {res.rssi} - isConnectable: {res.isConnectable} - isConnectableUpdated: {res.isConnectableUpdated} - isNameUpdated: {res.isNameUpdated} - isRssiUpdated: {res.isRssiUpdated}");
                        // new found NearbyDevices
                        if (!deviceIds.Contains(res.id))
                        {
                            deviceIds.Add(res.id);
                            deviceName[res.id] = "";
                            deviceIsConnectable[res.id] = false;
                        }

                        bool needUpdate = false;
                        if (res.isNameUpdated)
                        {
                            deviceName[res.id] = res.name;
                            deviceAppearance[res.id] = res.appearance;
                            needUpdate = true;
                        }
                        if (res.isConnectableUpdated)
                        {
                            deviceIsConnectable[res.id] = res.isConnectable;
                            needUpdate = true;
                        }
                        if (res.isRssiUpdated)
                        {
                            deviceRSSI[res.id] = res.rssi;
                            needUpdate = true;
                        }
                        if (res.isServiceUpdated)
                        {
                            deviceSServc[res.id] = res.srvc;
                        }

                        if (needUpdate)
                        {
                            string deviceId = res.id;
                            if (deviceName[res.id] != string.Empty && deviceIsConnectable[deviceId])
                            {
                                {
                                    // Same duplicate-id check as the thread scan.
                                    bool existing = listDevices.Any(device => device.DeviceID == deviceId);
                                    if (!existing)
                                    {
                                        if (deviceRSSI.ContainsKey(deviceId))
                                        {
                                            Debug.Log("Service " + (deviceSServc.ContainsKey(deviceId) ? deviceSServc[deviceId] : ""));
                                            BluetoothDevice br = new BluetoothDevice(deviceName[deviceId], deviceId, deviceAppearance[deviceId], deviceRSSI[deviceId], deviceSServc.ContainsKey(deviceId) ? deviceSServc[deviceId] : "");
                                            Debug.Log("Device: " + br.DeviceName + ", mac " + br.DeviceAddress + ", rssi: " + (br.Rssi) + " ,category: " + br.Category + ", generic: " + br.GenericCategory);
                                            listDevices.AddLast(br);
                                            // Raised on the main thread from inside the coroutine.
                                            OnScanFoundedDevice?.Invoke(instances[instanceIndex], br);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            flagScan = false;
            // Stops the native scan here. The thread version leaves the native scan running after
            // its loop.
            StopScan();
            OnScanEnded?.Invoke(instances[instanceIndex], listDevices);
        }
        /// <summary>
        /// Clears the shared flag for both scan loops and stops the native scan. ScanDevicesAsync
        /// does not read flagScan; only its token stops it.
        /// </summary>
        public void StopScan()
        {
            flagScan = false;
            Impl.StopDeviceScan();
        }

        /// <summary>
        /// Registers a characteristic for subscription during the next Connect; it does not
        /// subscribe now. A pair with the same service and name already registered is skipped.
        /// </summary>
        public void Subscribe(BluetoothHelperCharacteristic characteristic)
        {
            foreach (var item in this.userSubscribeCharacteristic)
            {
                if (item.getService() == characteristic.getService() && item.getName() == characteristic.getName())
                {
                    return;
                }
            }
            this.userSubscribeCharacteristic.Add(characteristic);
        }

        /// <summary>
        /// Subscribes now using the stored device id, trying up to 3 times with 100 ms between
        /// tries. A try succeeds only when the call returns true and GetError returns "Ok". After
        /// three failures it returns false, roughly 300 ms after starting.
        /// </summary>
        public async Task<bool> Subscribe(string serviceUuids, string characteristicUuids, int type = 0)
        {
            for (int i = 0; i < 3; i++)
            {
                bool suscribed = Impl.SubscribeCharacteristic(getDeviceId(), serviceUuids, characteristicUuids, type);
                if ("Ok" != GetError() || suscribed == false)
                {
                    Debug.Log("Subscribed failed: " + GetError() + " to " + serviceUuids + ":" + characteristicUuids);
                }
                else if (suscribed == true)
                {
                    Debug.Log("Subscribed success to " + serviceUuids + ":" + characteristicUuids);
                    return true;
                }

                await Task.Delay(100);
            }
            return false;
        }

        /// <summary>
        /// Per-helper cancellation, checked by the scan, connect and sync loops.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        private readonly CancellationToken _ct;

        /// <summary>
        /// Background loop shared by all helpers. Each pass refreshes connection state for every
        /// helper, sends at most one queued write and polls one incoming packet. Writes and polls
        /// wait while no helper is connected. Exceptions are logged and the loop continues.
        /// </summary>
        private void SyncData(object obj)
        {
            while (true)
            {
                try
                {
                    if (_ct.IsCancellationRequested)
                    {
                        break;
                    }
                    // Two 25 ms sleeps per pass and one write per pass cap sending at about 20
                    // queued writes per second.
                    Thread.Sleep(25);
                    bool isAnyDeviceConnected = false;
                    foreach (var item in instances)
                    {
                        string deviceId = item.Value.getDeviceId();
                        // Only helpers with a non-empty device id are checked. A helper found by
                        // name gets its id once Connect resolves it.
                        if (deviceId != "")
                        {
                            bool newConnectionStatus = Impl.IsConnected(deviceId);
                            if (newConnectionStatus != item.Value.isConnected)
                            {
                                Debug.Log($"SyncData: {deviceId} - newConnectionStatus: {newConnectionStatus}");
                                item.Value.isConnected = newConnectionStatus;
                                // Runs on this background thread, after isConnected has already
                                // been updated.
                                item.Value.OnConnectionChanged?.Invoke(item.Value);
                            }
                            if (newConnectionStatus == true)
                            {
                                isAnyDeviceConnected = true;
                            }
                        }
                    }

                    if (isAnyDeviceConnected == false)
                    {
                        // Nothing is sent or polled until some helper is connected, so queued
                        // writes wait.
                        continue;
                    }

                    // Sends one write per pass, in FIFO order across all helpers.
                    if (sendQueue.TryDequeue(out BLEData command))
                    {
                        Impl.SendData(command, false);
                    }

                    Thread.Sleep(25);

                    // Packets carrying the sentinel device id are dropped.
                    if (Impl.PollData(out BLEData result, false) && result.deviceId != "unkowned")
                    {
                        if (result.size > 512)
                        {
                            Debug.Log("Package too large.");
                        }
                        // Copies exactly result.size bytes into a new array, so each handler gets
                        // its own buffer.
                        byte[] data = new byte[result.size];
                        Array.Copy(result.buf, data, result.size);
                        // Every helper with the same device id receives the packet, each with a
                        // new characteristic object.
                        foreach (var item in instances)
                        {
                            if (item.Value.getDeviceId() == result.deviceId)
                            {
                                BluetoothHelperCharacteristic cte = new BluetoothHelperCharacteristic(result.characteristicUuid, result.serviceUuid);
                                item.Value.OnCharacteristicChanged?.Invoke(item.Value, data, cte);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Fix crash SyncData: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Coroutine form of SyncData on the main thread. It waits 0.1 s before the status check
        /// and 0.1 s before polling, plus 1 s more when nothing is connected. One write per pass
        /// caps each coroutine at about 5 writes per second, but every helper runs its own
        /// coroutine over the same queue.
        /// </summary>
        private IEnumerator SyncDataAndroid()
        {
            while (true)
            {
                if (_ct.IsCancellationRequested)
                {
                    yield break;
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);

                    bool isAnyDeviceConnected = false;
                    foreach (var item in instances)
                    {
                        string deviceId = item.Value.getDeviceId();
                        if (deviceId != "")
                        {
                            bool newConnectionStatus = Impl.IsConnected(deviceId);
                            if (newConnectionStatus != item.Value.isConnected)
                            {
                                Debug.Log($"SyncDataAndroid: {deviceId} - newConnectionStatus: {newConnectionStatus}");
                                item.Value.isConnected = newConnectionStatus;
                                item.Value.OnConnectionChanged?.Invoke(item.Value);
                            }
                            if (newConnectionStatus == true)
                            {
                                isAnyDeviceConnected = true;
                            }
                        }
                    }

                    if (isAnyDeviceConnected == false)
                    {
                        yield return new WaitForSeconds(1);
                        continue;
                    }

                    if (sendQueue.TryDequeue(out BLEData command))
                    {
                        Impl.SendData(command, false);
                    }

                    yield return new WaitForSeconds(0.1f);

                    if (Impl.PollData(out BLEData result, false) == true)
                    {

                        if (result.deviceId != "unkowned")
                        {
                            if (result.size > 512)
                            {
                                Debug.Log("Package too large.");
                            }
                            byte[] data = new byte[result.size];
                            Array.Copy(result.buf, data, result.size);
                            foreach (var item in instances)
                            {
                                if (item.Value.getDeviceId() == result.deviceId)
                                {
                                    BluetoothHelperCharacteristic cte = new BluetoothHelperCharacteristic(result.characteristicUuid, result.serviceUuid);
                                    item.Value.OnCharacteristicChanged?.Invoke(item.Value, data, cte);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Devices already pushed by ScanDevicesAsync or ScanAsync, guarded by _lock because
        /// RemovePushedDevice runs on other threads. Membership uses BluetoothDevice's Equals and
        /// GetHashCode.
        /// </summary>
        private static HashSet<BluetoothDevice> _pushedDevices = new HashSet<BluetoothDevice>();
        private readonly static object _lock = new object();

        /// <summary>
        /// Resolves the target in listDevices, then on a background thread discovers services and
        /// characteristics into deviceServices, subscribing registered characteristics as they
        /// appear. It ends with OnConnected if GetError returns "Ok" after discovery, and
        /// OnConnectionFailed otherwise. Every callback runs on that thread.
        /// </summary>
        public void Connect()
        {
            if (connectThread == Thread.CurrentThread)
            {
                throw new InvalidOperationException("a new connect can not be started from a callback of the previous scan");
            }

            // connectThread is static, so only one connect can run across all helpers.
            if (connectThread != null)
            {
                throw new InvalidOperationException("the old connect is still running");
            }
            connectThread = new Thread(() =>
            {
                // Already connected: reports success without rediscovery and keeps the old
                // deviceServices.
                if (isConnected)
                {
                    OnConnected?.Invoke(instances[instanceIndex]);
                    connectThread = null;
                    return;
                }

                bool found = false;
                foreach (var devElem in listDevices)
                {

                    Debug.LogError($"listDevices - id: {devElem.DeviceID} - name: {devElem.DeviceName}");
                    // With an empty id, the first listed device with the same name is adopted and
                    // its id copied. With an id, only an exact id match counts. For example, id ""
                    // with name "X" matches the first "X" in the list.
                    if (device.DeviceID == "" && device.DeviceName == devElem.DeviceName)
                    {
                        device.DeviceID = devElem.DeviceID;
                        device.Appearance = devElem.Appearance;
                        device.GenericCategory = devElem.GenericCategory;
                        found = true;
                        OnFoundDevice?.Invoke(instances[instanceIndex], devElem);

                        break;
                    }
                    if (device.DeviceID == devElem.DeviceID)
                    {
                        found = true;
                        break;
                    }
                }
                // Fails at once when nothing matched, so a scan or FeedDevice must come first.
                if (!found)
                {
                    OnConnectionFailed?.Invoke(instances[instanceIndex]);
                    connectThread = null;
                    return;
                }

                Debug.Log(device.DeviceID + " Retrieving ble profile... category: " + device.Category + " - genericcategory: " + device.GenericCategory);
                // Cleared before discovery, so WriteCharacteristic finds no targets until services
                // are rebuilt.
                deviceServices.Clear();
                Impl.ScanServices(device.DeviceID, flagPair);
                Service service = new Service();
                while (Impl.PollService(out service, true) != ScanStatus.FINISHED)
                {
                    if (_ct.IsCancellationRequested)
                    {
                        // Cancellation mid-discovery reports failure and leaves deviceServices
                        // partly filled.
                        OnConnectionFailed?.Invoke(instances[instanceIndex]);
                        connectThread = null;
                        return;
                    }
                    // Services with the sentinel uuid are skipped.
                    if (service.uuid == "unkowned")
                    {
                        continue;
                    }
                    BluetoothHelperService myServc = new BluetoothHelperService(service.uuid);

                    Impl.ScanCharacteristics(device.DeviceID, service.uuid);
                    Characteristic data = new Characteristic();
                    while (Impl.PollCharacteristic(out data, true) != ScanStatus.FINISHED)
                    {
                        if (_ct.IsCancellationRequested)
                        {
                            OnConnectionFailed?.Invoke(instances[instanceIndex]);
                            connectThread = null;
                            return;
                        }
                        if (data.uuid == "unkowned")
                        {
                            continue;
                        }
                        BluetoothHelperCharacteristic bhc = new BluetoothHelperCharacteristic(data.uuid, service.uuid);
                        myServc.addCharacteristic(bhc);

                        // Substring match on both uuids: a registered short uuid matches any full
                        // uuid that contains it. Each match subscribes at once with type 0, and
                        // failures are only logged.
                        foreach (BluetoothHelperCharacteristic bchtc in userSubscribeCharacteristic)
                        {
                            if (data.uuid.Contains(bchtc.getName()) && service.uuid.Contains(bchtc.getService()))
                            {
                                bool subscribed = Impl.SubscribeCharacteristic(device.DeviceID, service.uuid, data.uuid, 0);
                                if ("Ok" != GetError() || subscribed == false)
                                {
                                    Debug.Log("Subcribed failed: " + GetError() + " to " + bchtc.getService() + ":" + bchtc.getName());
                                }
                                else if (subscribed == true)
                                {
                                    Debug.Log(">> Subcribed success to " + bchtc.getService() + ":" + bchtc.getName());
                                }
                            }
                        }
                    }
                    // A service is added only after all of its characteristics are listed, with a
                    // 50 ms pause between services.
                    deviceServices.Add(myServc);
                    Thread.Sleep(50);
                }

                // Success depends on the native error string after the last poll, not on
                // individual subscription results.
                if ("Ok" != GetError())
                {
                    Debug.Log("Connection failed: " + GetError());
                    OnConnectionFailed?.Invoke(instances[instanceIndex]);
                }
                else
                {
                    OnConnected?.Invoke(instances[instanceIndex]);
                }
                Debug.Log("connectThread null: ");
                connectThread = null;
            }) { IsBackground = true };

            connectThread.Start();
        }

        /// <summary>
        /// Starts the coroutine form on BLEManager. It has no concurrency guard like Connect's.
        /// </summary>
        public void ConnectOnAndroid()
        {
            SingletonMonoBehaviour<BLEManager>.Instance.StartCoroutine(ConnectOnAndroidCoroutine());
        }
        /// <summary>
        /// Same steps as Connect, paced by frames: sentinel entries wait until the end of the
        /// frame, and each finished service yields one frame. Cancellation ends it silently,
        /// without OnConnectionFailed.
        /// </summary>
        public IEnumerator ConnectOnAndroidCoroutine()
        {
            if (isConnected)
            {
                OnConnected?.Invoke(instances[instanceIndex]);
                connectThread = null;
                yield break;
            }

            bool found = false;
            foreach (var devElem in listDevices)
            {
                Debug.LogError($"listDevices - id: {devElem.DeviceID} - name: {devElem.DeviceName}");
                if (device.DeviceID == "" && device.DeviceName == devElem.DeviceName)
                {
                    device.DeviceID = devElem.DeviceID;
                    device.Appearance = devElem.Appearance;
                    device.GenericCategory = devElem.GenericCategory;
                    found = true;
                    OnFoundDevice?.Invoke(instances[instanceIndex], devElem);

                    break;
                }
                if (device.DeviceID == devElem.DeviceID)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                OnConnectionFailed?.Invoke(instances[instanceIndex]);
                yield break;
            }

            Debug.Log(device.DeviceID + " Retrieving ble profile... category: " + device.Category + " - genericcategory: " + device.GenericCategory);
            deviceServices.Clear();
            Impl.ScanServices(device.DeviceID, flagPair);
            Service service = new Service();
            while (Impl.PollService(out service, true) != ScanStatus.FINISHED)
            {
                if (_ct.IsCancellationRequested)
                {
                    yield break;
                }
                if (service.uuid == "unkowned")
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                BluetoothHelperService myServc = new BluetoothHelperService(service.uuid);

                Impl.ScanCharacteristics(device.DeviceID, service.uuid);
                Characteristic data = new Characteristic();
                while (Impl.PollCharacteristic(out data, true) != ScanStatus.FINISHED)
                {
                    if (_ct.IsCancellationRequested)
                    {
                        yield break;
                    }
                    if (data.uuid == "unkowned")
                    {
                        yield return new WaitForEndOfFrame();
                        continue;
                    }

                    BluetoothHelperCharacteristic bhc = new BluetoothHelperCharacteristic(data.uuid, service.uuid);
                    Debug.Log("BluetoothHelperCharacteristic haha - cuuid: " + data.uuid + " - service uuid: " + service.uuid);
                    myServc.addCharacteristic(bhc);

                    foreach (BluetoothHelperCharacteristic bchtc in userSubscribeCharacteristic)
                    {
                        Debug.Log("BluetoothHelperCharacteristic -service: " + bchtc.getService() + " - name: " + bchtc.getName());
                        if (data.uuid.Contains(bchtc.getName()) && service.uuid.Contains(bchtc.getService()))
                        {
                            bool subscribed = Impl.SubscribeCharacteristic(device.DeviceID, service.uuid, data.uuid, 0);
                            if ("Ok" != GetError() || subscribed == false)
                            {
                                Debug.Log("Subcribed failed: " + GetError() + " to " + bchtc.getService() + ":" + bchtc.getName());
                            }
                            else if (subscribed == true)
                            {
                                Debug.Log(">> Subcribed success to " + bchtc.getService() + ":" + bchtc.getName());
                            }
                        }
                    }
                }
                deviceServices.Add(myServc);
                yield return null;
            }

            if ("Ok" != GetError())
            {
                Debug.Log("Connection failed: " + GetError());
                OnConnectionFailed?.Invoke(instances[instanceIndex]);
            }
            else
            {
                OnConnected?.Invoke(instances[instanceIndex]);
            }
        }

        /// <summary>
        /// Disconnects natively, raises OnConnectionChanged, then removes this helper from
        /// instances. Later GetInstance calls create a new helper, and events raised through
        /// instances[instanceIndex] can no longer find this one.
        /// </summary>
        public void Disconnect()
        {
            Impl.Disconnect(getDeviceId());
            Debug.Log("Disconnect: " + getDeviceId());
            isConnected = false;
            OnConnectionChanged?.Invoke(this);
            instances.Remove(instanceIndex);
        }

        /// <summary>
        /// Queues a write for the sync loop instead of sending it. It uses the first discovered
        /// service and characteristic whose uuids contain the given ones, and copies their full
        /// uuids into the packet. Data goes into a 512-byte buffer; a 20-byte value sets size 20,
        /// and a value over 512 bytes makes Array.Copy throw. Without a match, for example before
        /// discovery has run, only a log line is written.
        /// </summary>
        public void WriteCharacteristic(BluetoothHelperCharacteristic characteristic, byte[] value)
        {
            BLEData dat = new BLEData();
            dat.buf = new byte[512];
            dat.size = (short)value.Length;
            Array.Copy(value, dat.buf, dat.size);
            dat.deviceId = getDeviceId();
            foreach (var srv in deviceServices)
            {
                foreach (var chars in srv.getCharacteristics())
                {
                    if (chars.getName().Contains(characteristic.getName()) && srv.getName().Contains(characteristic.getService()))
                    {
                        dat.serviceUuid = srv.getName();
                        dat.characteristicUuid = chars.getName();
                        sendQueue.Enqueue(dat);
                        return;
                    }
                }
            }
            Debug.Log("Not found service in device " + characteristic.getService() + ":" + characteristic.getName());
        }

        public void ReadCharacteristic(BluetoothHelperCharacteristic characteristic)
        {
        }

        private bool _closed;
        /// <summary>
        /// Runs once per helper: calls Impl.Quit, then aborts and clears the static scan, connect
        /// and sync threads, which serve every helper. _closed is per helper, so another helper can
        /// repeat this.
        /// </summary>
        public void Close()
        {
            if (_closed)
                return;
            Debug.LogError($"Close! {_closed}");
            _closed = true;
            Impl.Quit();
            if (scanThread != null)
            {
                scanThread.Abort();
                scanThread = null;
            }
            if (connectThread != null)
            {
                connectThread.Abort();
                connectThread = null;
            }
            if (syncDataThread != null)
            {
                syncDataThread.Abort();
                syncDataThread = null;
            }
            isConnected = false;
        }

        /// <summary>
        /// Reads the native layer's last error. "Ok" means no error, and Subscribe and Connect
        /// check for it after native calls.
        /// </summary>
        public static string GetError()
        {
            Impl.GetError(out ErrorMessage error);
            return error.msg;
        }


        private bool _disposed;
        /// <summary>
        /// Dispose pattern without a finalizer; Dispose(true) leads to Close.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls no-ops. Only the disposing path calls Close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Close();
            }

            _disposed = true;
        }
    }
}
