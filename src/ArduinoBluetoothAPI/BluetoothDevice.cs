/*
 * Holds what is known about one Bluetooth device: name, ID, signal strength, appearance code and
 * service. Setting DeviceID derives DeviceAddress from the ID. Setting Appearance recomputes
 * Category and GenericCategory through BluetoothLEAppearance, and falls back to a service lookup
 * when both come back unknown.
 */
using System;

namespace ArduinoBluetoothAPI
{

    /**
     * Bluetooth Device Data
     * This class is used to hold information about a BlueTooth device that is available,
     * initialy the deviceName and deviceId.
     */
    public class BluetoothDevice
    {
        private string id = "";
        private ushort _appearance;

        public BluetoothDevice()
        {

        }

        /// <summary>
        /// Appearance is assigned before Srvc, so its setter computes the categories without the
        /// service; the explicit UpdateCategory call afterward repeats the lookup with Srvc
        /// present.
        /// </summary>
        public BluetoothDevice(string deviceName, string deviceId, ushort appearance, int rssi = 0, string srvc = "")
        {
            this.DeviceName = deviceName;
            this.DeviceID = deviceId;
            this.Appearance = appearance;
            this.Rssi = rssi;
            this.Srvc = srvc;

            UpdateCategory();

        }

        private void UpdateCategory()
        {
            this.Category = BluetoothLEAppearance.getCategory(Appearance);
            this.GenericCategory = BluetoothLEAppearance.getGenericCategory(Appearance);

            // The service fallback applies only when the appearance maps to neither a category nor
            // a generic one, and it replaces Category alone; GenericCategory keeps its unknown
            // value.
            if (this.Category == "Unknown" && this.GenericCategory == "Generic Unknown")
            {
                if ((!String.IsNullOrEmpty(Srvc)) && (!String.IsNullOrWhiteSpace(Srvc)))
                {
                    UnityEngine.Debug.LogError("UpdateCategory: " + Srvc);
                    this.Category = BluetoothLEAppearance.getCategoryByService(Srvc);
                }
            }
        }

        public string DeviceID
        {
            get { return id; }
            set
            {
                id = value;

                // Takes the second '-'-separated part, uppercased: "x-aa:bb:cc:dd:ee:ff" gives
                // "AA:BB:CC:DD:EE:FF". With no '-', DeviceAddress keeps its previous value.
                var _split = id.Split('-');
                if (_split.Length >= 2)
                {
                    this.DeviceAddress = _split[1].ToUpper();
                }
            }
        }

        public string DeviceName { get; set; }
        public string DeviceAddress { get; set; }   //XX:XX:XX:XX:XX:XX

        public int Rssi { get; set; }

        public ushort Appearance
        {
            get { return _appearance; }
            set
            {
                _appearance = value;
                UpdateCategory();
            }
        }

        public string Category { get; private set; }
        public string GenericCategory { get; set; }
        public string Srvc { get; set; }
        public bool Connectable { get; set; }
    }

}
