namespace BluetoothDevicesAPI
{
    /// <summary>The device models that BluetoothDevicesManager knows by their advertised names.</summary>
    public enum BLE_DEVICE
    {
        NONE,
        LSD9200,
        BK6SC,
        FTMS,
        AFB6119,
        AFB6319,
        AFB6223,
        AFB2223A,
        AFB2223AG,
        AFB2223AK,
    }
}
