// Stand-in for the plugin's macOS helper (MacOSBluetooth.MacOSBle): turns a device id into the address shown.
using System.Text.RegularExpressions;

namespace MacOSBluetooth
{
    public static class MacOSBle
    {
        static readonly Regex Mac = new Regex("([0-9A-Fa-f]{2}:){5}[0-9A-Fa-f]{2}");

        /// <summary>
        /// The MAC address inside the id ("ble-d4:36:39:6a:1b:2c" gives "D4:36:39:6A:1B:2C"); an id without one (a
        /// macOS peripheral UUID) gives its last twelve hex digits in the same form.
        /// </summary>
        public static string ConvertUuidToMacAddress(string uuid)
        {
            if (string.IsNullOrEmpty(uuid)) return "";
            var mac = Mac.Matches(uuid);
            if (mac.Count > 0) return mac[mac.Count - 1].Value.ToUpperInvariant();
            var hex = Regex.Replace(uuid, "[^0-9A-Fa-f]", "").ToUpperInvariant();
            if (hex.Length < 12) return uuid;
            hex = hex.Substring(hex.Length - 12);
            var parts = new string[6];
            for (var i = 0; i < 6; i++) parts[i] = hex.Substring(i * 2, 2);
            return string.Join(":", parts);
        }
    }
}
