/// <summary>
/// A device's connection state as BluetoothDevicesManager reports it (DEVICE_DISCONNECT, DEVICE_CONNECTING,
/// DEVICE_CONNECTED) and ConnectedDeviceData.isConnected keeps it.
/// </summary>
public enum ConnectionStatus
{
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    CONNECTED = Connected,
}
