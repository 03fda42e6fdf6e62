using UnityEngine;

namespace BluetoothDevicesAPI
{
    /// <summary>
    /// A trainer or sensor that reports through the standard services: Fitness Machine Indoor Bike Data, Cycling
    /// Speed and Cadence, Cycling Power and Heart Rate. It keeps the latest readings, which GetData hands to
    /// BLEManager as one ConnectedDeviceData in JSON.
    /// </summary>
    public class FTMS : BLEDevices
    {
        protected const uint FLAG_WRITE = 0x02;
        protected const uint FLAG_NOTIFY = 0x04;
        protected const uint FLAG_INDICATE = 0x08;

        /// <summary>
        /// GetData and every notification handler take this lock, so the JSON always holds readings
        /// from whole packets, never half an update.
        /// </summary>
        private readonly object gate = new object();
        private float speed, cadence, power, heartRate, wheelRevolution, crankRevolution;
        /// <summary>
        /// The previous cumulative wheel and crank readings, kept as the baseline for the next
        /// rate.
        /// </summary>
        private ParseHelper.Revolutions? lastWheel, lastCrank;

        public FTMS()
        {
            // Every characteristic is subscribed with notify only. Power and heart rate come both
            // from Indoor Bike Data and from their own services, so whichever notification came
            // last sets them.
            AddServiceCharacteristic("1826", "2AD2", FLAG_NOTIFY, UpdateIndoorBikeData);
            AddServiceCharacteristic("1816", "2A5B", FLAG_NOTIFY, UpdateCscMeasurement);
            AddServiceCharacteristic("1818", "2A63", FLAG_NOTIFY, UpdateCyclingPower);
            AddServiceCharacteristic("180D", "2A37", FLAG_NOTIFY, UpdateHeartRate);
        }

        public override BLE_DEVICE GetDeviceType()
        {
            return BLE_DEVICE.FTMS;
        }

        public string GetData()
        {
            lock (gate)
            {
                // The address is empty while DeviceInfo is not set.
                string address = DeviceInfo != null ? DeviceInfo.DeviceAddress : "";
                var data = new ConnectedDeviceData(GetDeviceName(), Category, GenericCategory, address, GetConnStatus(),
                    speed, cadence, power, heartRate, wheelRevolution, crankRevolution);
                return JsonUtility.ToJson(data);
            }
        }

        private int UpdateIndoorBikeData(byte[] data)
        {
            var bike = ParseHelper.ParseIndoorBikeData(data);
            lock (gate)
            {
                // A field the packet leaves out parses as null and keeps its last value, so a
                // partial packet never zeroes the other readings.
                speed = bike.speed ?? speed;
                cadence = bike.cadence ?? cadence;
                power = bike.power ?? power;
                heartRate = bike.heartRate ?? heartRate;
            }
            return 0;
        }

        private int UpdateCscMeasurement(byte[] data)
        {
            ParseHelper.ParseCscMeasurement(data, out var wheel, out var crank);
            lock (gate)
            {
                if (wheel != null)
                {
                    // The first reading after connecting gives 0, since a rate needs two readings.
                    // Each reading then becomes the baseline for the next.
                    wheelRevolution = lastWheel != null ? ParseHelper.RevolutionsPerMinute(lastWheel.Value, wheel.Value, false) : 0;
                    lastWheel = wheel;
                }
                if (crank != null)
                {
                    crankRevolution = lastCrank != null ? ParseHelper.RevolutionsPerMinute(lastCrank.Value, crank.Value, true) : 0;
                    lastCrank = crank;
                }
            }
            return 0;
        }

        private int UpdateCyclingPower(byte[] data)
        {
            var watt = ParseHelper.ParseCyclingPower(data);
            lock (gate)
            {
                // A packet that gives no power keeps the last value.
                power = watt ?? power;
            }
            return 0;
        }

        private int UpdateHeartRate(byte[] data)
        {
            var bpm = ParseHelper.ParseHeartRate(data);
            lock (gate)
            {
                // A packet that gives no heart rate keeps the last value.
                heartRate = bpm ?? heartRate;
            }
            return 0;
        }
    }
}
