// Stand-in for the native BLE plugin's calls (ArduinoBluetoothAPI.Impl): scan, service and characteristic
// discovery, subscriptions, writes and notifications, played by the trainers of the settings file (Trainer.cs).
// A trainer advertises while it is not connected (its first advertisement 0.3 s after a scan starts, then its
// RSSI each second); once a characteristic is subscribed it notifies that characteristic's readings in turn,
// one every `interval` seconds. A poll with nothing to give returns the id or uuid "unkowned", as the plugin does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ArduinoBluetoothAPI.Enums;
using UnityEngine;
using UnityEngine.Host;
using ZalmeTix;
using Debug = UnityEngine.Debug;

namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// All state is static and guarded by one lock; the trainer list is read from the settings file
    /// on first use, and it and every queue are forgotten when Engine.Resetting fires. A scan runs
    /// through StartDeviceScan and repeated PollDevice calls, each of which first lets due devices
    /// advertise into the queue; ScanServices then connects the device and fills the service queue
    /// for PollService, ScanCharacteristics fills the characteristic queue for PollCharacteristic,
    /// and SubscribeCharacteristic starts a characteristic's turn of readings. Readings are queued
    /// only from inside PollData, which first runs Notify, so none pile up while nobody polls. A
    /// blocking device or data poll retries every 5 ms for up to 0.05 s, while the service and
    /// characteristic polls answer at once whatever block says. Failures set a message that
    /// GetError returns, and a successful connect, subscribe or write resets it to "Ok". Disconnect
    /// also drops that device's queued notifications and starts its advertising again.
    /// </summary>
    public static class Impl
    {
        const string Nothing = "unkowned";
        const double FirstAdvertisement = 0.3;
        const double AdvertisingInterval = 1.0;
        const double BlockingWait = 0.05;

        static readonly object gate = new object();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static TrainerSettings settings;
        static bool scanning;
        static string error = "Ok";
        static readonly Queue<DeviceUpdate> advertisements = new Queue<DeviceUpdate>();
        static readonly Queue<Service> services = new Queue<Service>();
        static readonly Queue<Characteristic> characteristics = new Queue<Characteristic>();
        static readonly Queue<BLEData> notifications = new Queue<BLEData>();

        static Impl()
        {
            Engine.Resetting += () =>
            {
                lock (gate)
                {
                    settings = null;
                    scanning = false;
                    error = "Ok";
                    advertisements.Clear();
                    services.Clear();
                    characteristics.Clear();
                    notifications.Clear();
                }
            };
        }

        static double Now => clock.Elapsed.TotalSeconds;

        static List<TrainerDevice> Devices
        {
            get
            {
                if (settings == null) settings = TrainerSettings.Load();
                return settings.devices;
            }
        }

        static TrainerDevice Find(string deviceId) => Devices.FirstOrDefault(d => d.Id == deviceId);

        public static void Init()
        {
            lock (gate)
            {
                _ = Devices;
            }
        }

        public static void Quit()
        {
            lock (gate)
            {
                scanning = false;
                advertisements.Clear();
                notifications.Clear();
                if (settings != null)
                    foreach (var d in settings.devices)
                    {
                        d.Connected = false;
                        d.Subscribed.Clear();
                    }
            }
        }

        public static bool IsBluetoothOn()
        {
            lock (gate)
            {
                _ = Devices;
                return settings.bluetoothOn;
            }
        }

        // ---- scan ----

        public static void StartDeviceScan()
        {
            lock (gate)
            {
                scanning = true;
                advertisements.Clear();
                foreach (var d in Devices)
                {
                    d.Announced = false;
                    d.NextAdvertisement = Now + FirstAdvertisement;
                }
            }
        }

        public static void StopDeviceScan()
        {
            lock (gate)
            {
                scanning = false;
                advertisements.Clear();
            }
        }

        public static ScanStatus PollDevice(out DeviceUpdate device, bool block)
        {
            var until = Now + (block ? BlockingWait : 0);
            while (true)
            {
                lock (gate)
                {
                    if (!scanning)
                    {
                        device = new DeviceUpdate { id = Nothing, name = "", srvc = "" };
                        return ScanStatus.FINISHED;
                    }
                    Advertise();
                    if (advertisements.Count > 0)
                    {
                        device = advertisements.Dequeue();
                        return ScanStatus.AVAILABLE;
                    }
                }
                if (Now >= until) break;
                Thread.Sleep(5);
            }
            device = new DeviceUpdate { id = Nothing, name = "", srvc = "" };
            return ScanStatus.PROCESSING;
        }

        static void Advertise()
        {
            foreach (var d in Devices)
            {
                if (d.Connected || Now < d.NextAdvertisement) continue;
                var update = new DeviceUpdate { id = d.Id, rssi = d.rssi, isRssiUpdated = true, name = "", srvc = "" };
                if (!d.Announced)
                {
                    update.name = d.name;
                    update.isNameUpdated = true;
                    update.appearance = d.appearance;
                    update.isConnectable = true;
                    update.isConnectableUpdated = true;
                    update.srvc = d.AdvertisedService;
                    update.isServiceUpdated = true;
                    d.Announced = true;
                }
                d.NextAdvertisement = Now + AdvertisingInterval;
                advertisements.Enqueue(update);
            }
        }

        // ---- connection and discovery ----

        /// <summary>Connects to the device and starts the discovery of its services.</summary>
        public static void ScanServices(string deviceId, bool pair)
        {
            lock (gate)
            {
                services.Clear();
                var d = Find(deviceId);
                if (d == null)
                {
                    error = "Device " + deviceId + " is not in range";
                    return;
                }
                error = "Ok";
                if (!d.Connected) Debug.Log("[BLE] " + d.name + " connected");
                d.Connected = true;
                d.Subscribed.Clear();
                foreach (var s in d.services.Keys) services.Enqueue(new Service { uuid = TrainerDevice.FullUuid(s) });
            }
        }

        public static ScanStatus PollService(out Service service, bool block)
        {
            lock (gate)
            {
                if (services.Count > 0)
                {
                    service = services.Dequeue();
                    return ScanStatus.AVAILABLE;
                }
            }
            service = new Service { uuid = Nothing };
            return ScanStatus.FINISHED;
        }

        public static void ScanCharacteristics(string deviceId, string serviceUuid)
        {
            lock (gate)
            {
                characteristics.Clear();
                var d = Find(deviceId);
                if (d == null || !d.Connected)
                {
                    error = "Device " + deviceId + " is not connected";
                    return;
                }
                var key = d.services.Keys.FirstOrDefault(k => TrainerDevice.FullUuid(k) == TrainerDevice.FullUuid(TrainerDevice.ShortUuid(serviceUuid)));
                if (key == null) return;
                foreach (var c in d.services[key]) characteristics.Enqueue(new Characteristic { uuid = TrainerDevice.FullUuid(c), userDescription = "" });
            }
        }

        public static ScanStatus PollCharacteristic(out Characteristic characteristic, bool block)
        {
            lock (gate)
            {
                if (characteristics.Count > 0)
                {
                    characteristic = characteristics.Dequeue();
                    return ScanStatus.AVAILABLE;
                }
            }
            characteristic = new Characteristic { uuid = Nothing, userDescription = "" };
            return ScanStatus.FINISHED;
        }

        public static bool SubscribeCharacteristic(string deviceId, string serviceUuid, string characteristicUuid, int type)
        {
            lock (gate)
            {
                var d = Find(deviceId);
                if (d == null || !d.Connected)
                {
                    error = "Device " + deviceId + " is not connected";
                    return false;
                }
                var c = TrainerDevice.ShortUuid(characteristicUuid);
                if (d.ServiceOf(c) == null)
                {
                    error = "Characteristic " + characteristicUuid + " not found";
                    return false;
                }
                error = "Ok";
                if (!d.Subscribed.ContainsKey(c)) d.Subscribed[c] = 0;
                if (d.NextNotification < Now) d.NextNotification = Now + d.interval;
                return true;
            }
        }

        public static bool IsConnected(string deviceId)
        {
            lock (gate)
            {
                var d = Find(deviceId);
                return d != null && d.Connected;
            }
        }

        public static void Disconnect(string deviceId)
        {
            lock (gate)
            {
                var d = Find(deviceId);
                if (d == null) return;
                if (d.Connected) Debug.Log("[BLE] " + d.name + " disconnected");
                d.Connected = false;
                d.Subscribed.Clear();
                d.Announced = false;
                d.NextAdvertisement = Now + FirstAdvertisement;
                var left = notifications.Where(n => n.deviceId != deviceId).ToList();
                notifications.Clear();
                foreach (var n in left) notifications.Enqueue(n);
            }
        }

        // ---- data ----

        /// <summary>
        /// Writes a value to a characteristic. The fitness machine control point (2AD9) answers each write with
        /// a success response (80, the op code, 01) when it is subscribed, as such a trainer does.
        /// </summary>
        public static bool SendData(BLEData data, bool block)
        {
            lock (gate)
            {
                var d = Find(data.deviceId);
                if (d == null || !d.Connected)
                {
                    error = "Device " + data.deviceId + " is not connected";
                    return false;
                }
                var value = new byte[Math.Max((int)data.size, 0)];
                Array.Copy(data.buf, value, value.Length);
                var c = TrainerDevice.ShortUuid(data.characteristicUuid);
                Debug.Log("[BLE] " + d.name + " <- " + c + ": " + BitConverter.ToString(value).Replace('-', ' '));
                error = "Ok";
                if (c == "2AD9" && value.Length > 0 && d.Subscribed.ContainsKey(c))
                    notifications.Enqueue(Value(d, c, new byte[] { 0x80, value[0], 0x01 }));
                return true;
            }
        }

        public static bool PollData(out BLEData data, bool block)
        {
            var until = Now + (block ? BlockingWait : 0);
            while (true)
            {
                lock (gate)
                {
                    Notify();
                    if (notifications.Count > 0)
                    {
                        data = notifications.Dequeue();
                        return true;
                    }
                }
                if (Now >= until) break;
                Thread.Sleep(5);
            }
            data = new BLEData { deviceId = Nothing, serviceUuid = "", characteristicUuid = "", buf = new byte[0], size = 0 };
            return false;
        }

        static void Notify()
        {
            if (settings == null) return;
            foreach (var d in settings.devices)
            {
                if (!d.Connected || d.Subscribed.Count == 0 || Now < d.NextNotification) continue;
                d.NextNotification = Now + Math.Max(d.interval, 0.05f);
                foreach (var c in d.Subscribed.Keys.ToList())
                {
                    var readings = d.readings.Where(r => TrainerDevice.ShortUuid(r.characteristic) == c).ToList();
                    if (readings.Count == 0) continue;
                    var index = d.Subscribed[c];
                    d.Subscribed[c] = index + 1;
                    notifications.Enqueue(Value(d, c, TrainerDevice.Bytes(readings[index % readings.Count].data)));
                }
            }
        }

        static BLEData Value(TrainerDevice d, string characteristic, byte[] value)
        {
            return new BLEData
            {
                deviceId = d.Id,
                serviceUuid = d.ServiceOf(characteristic),
                characteristicUuid = TrainerDevice.FullUuid(characteristic),
                buf = value,
                size = (short)value.Length,
            };
        }

        public static void GetError(out ErrorMessage message)
        {
            lock (gate)
            {
                message = new ErrorMessage { msg = error };
            }
        }
    }
}
