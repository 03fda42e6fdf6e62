using System.Text;

namespace BluetoothDevicesAPI
{
    /// <summary>
    /// The Manufacturer Name String characteristic (2A29) of the Device Information service: a UTF-8 text.
    /// </summary>
    public class CharcManufacturerName
    {
        private string manufacturerName = "";

        public int UpdateData(byte[] data)
        {
            manufacturerName = data == null ? "" : Encoding.UTF8.GetString(data).TrimEnd('\0');
            return 0;
        }

        public string GetManufacturerName()
        {
            return manufacturerName;
        }
    }
}
