// Stand-in for the BLE device itself: the trainers that the settings file describes (StreamingAssets/Trainer.json,
// or the file named by the environment variable TRAINER_SETTINGS), their advertisements, GATT table and readings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace ArduinoBluetoothAPI
{
    /// <summary>The settings file: whether Bluetooth is on, and the trainers in range (none: a scan finds nothing).</summary>
    internal sealed class TrainerSettings
    {
        public bool bluetoothOn = true;
        public List<TrainerDevice> devices = new List<TrainerDevice>();

        public static TrainerSettings Load()
        {
            var name = Environment.GetEnvironmentVariable("TRAINER_SETTINGS");
            if (string.IsNullOrEmpty(name)) name = "Trainer.json";
            var path = Path.IsPathRooted(name) ? name : Path.Combine(Application.streamingAssetsPath, name);
            if (!File.Exists(path))
            {
                Debug.Log("[BLE] no trainer settings at " + path + ": nothing is in range");
                return new TrainerSettings();
            }
            var settings = JsonConvert.DeserializeObject<TrainerSettings>(File.ReadAllText(path)) ?? new TrainerSettings();
            settings.devices = (settings.devices ?? new List<TrainerDevice>()).Where(d => d != null && d.advertising).ToList();
            return settings;
        }
    }

    /// <summary>One trainer: its advertisement, its services with their characteristics, and the readings it notifies.</summary>
    internal sealed class TrainerDevice
    {
        public string name;
        public string address;
        public int rssi = -60;
        public ushort appearance;
        public bool advertising = true;
        /// <summary>Short service UUID to short characteristic UUIDs; the first service is the advertised one.</summary>
        public Dictionary<string, List<string>> services = new Dictionary<string, List<string>>();
        /// <summary>Seconds between two notifications of one characteristic.</summary>
        public float interval = 1f;
        public List<Reading> readings = new List<Reading>();

        public sealed class Reading
        {
            public string characteristic;
            /// <summary>The value as the device sends it, in hex ("44 00 22 0B").</summary>
            public string data;
        }

        [JsonIgnore] public bool Connected;
        [JsonIgnore] public readonly Dictionary<string, int> Subscribed = new Dictionary<string, int>();
        [JsonIgnore] public double NextAdvertisement;
        [JsonIgnore] public bool Announced;
        [JsonIgnore] public double NextNotification;

        public string Id => "ble-" + (address ?? "").ToLowerInvariant();

        public static string FullUuid(string uuid)
        {
            uuid = (uuid ?? "").Trim().ToLowerInvariant();
            return uuid.Length == 4 ? "0000" + uuid + "-0000-1000-8000-00805f9b34fb" : uuid;
        }

        public static string ShortUuid(string uuid)
        {
            uuid = (uuid ?? "").Trim('{', '}').ToUpperInvariant();
            return uuid.Length == 36 && uuid.EndsWith("-0000-1000-8000-00805F9B34FB") && uuid.StartsWith("0000") ? uuid.Substring(4, 4) : uuid;
        }

        public string AdvertisedService => services.Count > 0 ? FullUuid(services.Keys.First()) : "";

        public string ServiceOf(string characteristic)
        {
            var c = ShortUuid(characteristic);
            foreach (var s in services)
                if (s.Value.Any(x => ShortUuid(x) == c)) return FullUuid(s.Key);
            return null;
        }

        public static byte[] Bytes(string hex)
        {
            var digits = new string((hex ?? "").Where(Uri.IsHexDigit).ToArray());
            var bytes = new byte[digits.Length / 2];
            for (var i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(digits.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
