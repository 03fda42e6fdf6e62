using System.Collections.Generic;

namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// Names for a device's GAP appearance value (Bluetooth assigned numbers: the upper ten bits are the
    /// category, the lower six the subcategory) and for its advertised service.
    /// </summary>
    public static class BluetoothLEAppearance
    {
        private static readonly Dictionary<int, string> categories = new Dictionary<int, string>
        {
            { 0x00, "Unknown" }, { 0x01, "Phone" }, { 0x02, "Computer" }, { 0x03, "Watch" }, { 0x04, "Clock" },
            { 0x05, "Display" }, { 0x06, "Remote Control" }, { 0x07, "Eye-glasses" }, { 0x08, "Tag" },
            { 0x09, "Keyring" }, { 0x0A, "Media Player" }, { 0x0B, "Barcode Scanner" }, { 0x0C, "Thermometer" },
            { 0x0D, "Heart rate Sensor" }, { 0x0E, "Blood Pressure" }, { 0x0F, "Human Interface Device" },
            { 0x10, "Glucose Meter" }, { 0x11, "Running Walking Sensor" }, { 0x12, "Cycling" },
            { 0x31, "Pulse Oximeter" }, { 0x32, "Weight Scale" }, { 0x33, "Personal Mobility Device" },
            { 0x51, "Outdoor Sports Activity" },
        };

        private static readonly Dictionary<int, string> subcategories = new Dictionary<int, string>
        {
            { 0x00C1, "Sports Watch" }, { 0x0341, "Heart Rate Belt" },
            { 0x0441, "In-Shoe Running Walking Sensor" }, { 0x0442, "On-Shoe Running Walking Sensor" },
            { 0x0443, "On-Hip Running Walking Sensor" },
            { 0x0481, "Cycling Computer" }, { 0x0482, "Speed Sensor" }, { 0x0483, "Cadence Sensor" },
            { 0x0484, "Power Sensor" }, { 0x0485, "Speed and Cadence Sensor" },
        };

        private static readonly Dictionary<string, string> services = new Dictionary<string, string>
        {
            { "1826", "Fitness Machine" }, { "1816", "Cycling Speed and Cadence" }, { "1818", "Cycling Power" },
            { "180D", "Heart Rate" }, { "1814", "Running Speed and Cadence" },
        };

        /// <summary>The name of the exact appearance value: "Speed and Cadence Sensor", "Generic Cycling"; else "Unknown".</summary>
        public static string getCategory(ushort appearance)
        {
            if (subcategories.TryGetValue(appearance, out var name))
            {
                return name;
            }
            if (appearance != 0 && (appearance & 0x3F) == 0 && categories.ContainsKey(appearance >> 6))
            {
                return getGenericCategory(appearance);
            }
            return "Unknown";
        }

        /// <summary>The category of the value, "Generic Cycling"; "Generic Unknown" when it has none.</summary>
        public static string getGenericCategory(ushort appearance)
        {
            return categories.TryGetValue(appearance >> 6, out var name) ? "Generic " + name : "Generic Unknown";
        }

        /// <summary>The kind of device that the advertised service (a short or full UUID) names; else "Unknown".</summary>
        public static string getCategoryByService(string service)
        {
            var uuid = (service ?? "").Trim('{', '}', ' ').ToUpperInvariant();
            if (uuid.Length >= 8 && uuid.StartsWith("0000"))
            {
                uuid = uuid.Substring(4, 4);
            }
            return services.TryGetValue(uuid, out var name) ? name : "Unknown";
        }
    }
}
