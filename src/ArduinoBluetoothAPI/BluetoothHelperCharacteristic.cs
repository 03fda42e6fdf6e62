namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// A GATT characteristic named by its UUID and the UUID of its service. Either may be the short form
    /// ("2AD2", "1826"): callers match them by substring against the full UUIDs.
    /// </summary>
    public class BluetoothHelperCharacteristic
    {
        private readonly string name;
        private readonly string service;

        public BluetoothHelperCharacteristic(string name, string service)
        {
            this.name = name;
            this.service = service;
        }

        public string getName()
        {
            return name;
        }

        public string getService()
        {
            return service;
        }
    }
}
