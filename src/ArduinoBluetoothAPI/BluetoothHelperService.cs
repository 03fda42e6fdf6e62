using System.Collections.Generic;

namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// A GATT service found on a connected device: its UUID and the characteristics discovered in it.
    /// </summary>
    public class BluetoothHelperService
    {
        private readonly string name;
        private readonly List<BluetoothHelperCharacteristic> characteristics = new List<BluetoothHelperCharacteristic>();

        public BluetoothHelperService(string name)
        {
            this.name = name;
        }

        public string getName()
        {
            return name;
        }

        public void addCharacteristic(BluetoothHelperCharacteristic characteristic)
        {
            characteristics.Add(characteristic);
        }

        public List<BluetoothHelperCharacteristic> getCharacteristics()
        {
            return characteristics;
        }
    }
}
