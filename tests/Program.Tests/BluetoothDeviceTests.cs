/*
 * Checks that BluetoothDevicesManager.AddDevice chooses the device class and its BLE_DEVICE kind
 * from the advertised name alone. Two AFB names map to AFB6119. Three other names, trainer-like or
 * not, all fall to FTMS.
 */
using BluetoothDevicesAPI;
using Xunit;

namespace Program.Tests
{
    /// <summary>BluetoothDevicesManager picks the device class by the advertised name.</summary>
    public class BluetoothDeviceTests
    {
        [Theory]
        [InlineData("AFB6119", typeof(AFB6119), BLE_DEVICE.AFB6119)]
        [InlineData("AFB2223AG", typeof(AFB6119), BLE_DEVICE.AFB6119)]
        [InlineData("KICKR SNAP 1234", typeof(FTMS), BLE_DEVICE.FTMS)]
        [InlineData("Nordic_CSC", typeof(FTMS), BLE_DEVICE.FTMS)]
        [InlineData("Some Bike", typeof(FTMS), BLE_DEVICE.FTMS)]
        public void TheNameChoosesTheDeviceClass(string name, System.Type type, BLE_DEVICE kind)
        {
            var device = new BluetoothDevicesManager().AddDevice(name, true);
            Assert.Equal(type, device.GetType());
            Assert.Equal(kind, device.GetDeviceType());
            // The device keeps the exact name it was added with, even when a different name, such
            // as AFB2223AG, gives the AFB6119 class.
            Assert.Equal(name, device.GetDeviceName());
        }
    }
}
