// Stand-in for the native BLE plugin's data types (ZalmeTix structs, ArduinoBluetoothAPI.Enums.ScanStatus):
// the records that Impl's scan, discovery and data polls fill.
namespace ArduinoBluetoothAPI.Enums
{
    /// <summary>What a poll found: an entry (AVAILABLE), nothing yet (PROCESSING), or the end (FINISHED).</summary>
    public enum ScanStatus { PROCESSING, AVAILABLE, FINISHED }
}

namespace ZalmeTix
{
    /// <summary>One advertisement seen by the scan. The is*Updated flags say which fields it carries.</summary>
    public struct DeviceUpdate
    {
        public string id;
        public bool isConnectable;
        public bool isConnectableUpdated;
        public string name;
        public bool isNameUpdated;
        public int rssi;
        public bool isRssiUpdated;
        public ushort appearance;
        public string srvc;
        public bool isServiceUpdated;
    }

    public struct Service
    {
        public string uuid;
    }

    public struct Characteristic
    {
        public string uuid;
        public string userDescription;
    }

    /// <summary>One value sent to or received from a characteristic: size bytes of buf.</summary>
    public struct BLEData
    {
        public byte[] buf;
        public short size;
        public string deviceId;
        public string serviceUuid;
        public string characteristicUuid;
    }

    public struct ErrorMessage
    {
        public string msg;
    }
}
