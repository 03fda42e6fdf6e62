/*
 * Serializable record of one sensor device, holding its identity, a connection flag and its latest
 * speed, cadence, power, heart-rate and revolution readings, plus a wrapper holding an array of
 * such records.
 */
using UnityEngine;

[System.Serializable]
public class ConnectedDeviceData : ItemDataBase
{
    public string deviceName;

    public string Category;

    public string GenericCategory;

    public string deviceAddress;

    /// <summary>
    /// Kept as an int rather than a bool; the constructor copies it as given.
    /// </summary>
    public int isConnected;

    public float InstantaneousSpeed;

    public float InstantaneousCadence;

    public float InstantaneousPower;

    public float HeartRateBPM;

    public float WheelRevolutionData;

    public float CrankRevolutionData;

   /// <summary>
   /// Only identity and connection state are required, and the six readings default to zero;
   /// parameters that share a field's name are assigned through this so they reach the fields.
   /// </summary>
   public ConnectedDeviceData(string name, string category, string genericCategory, string address, int isConnected, float InstantaneousSpeed = 0.0f, float InstantaneousCadence = 0.0f,
       float InstantaneousPower = 0.0f, float HeartRateBPM = 0.0f,  float WheelRevolutionData = 0.0f,  float CrankRevolutionData = 0.0f)
    {
        this.deviceName = name;

        this.Category = category;

        this.GenericCategory = genericCategory;

        this.deviceAddress = address;

        this.isConnected = isConnected;

        this.InstantaneousSpeed = InstantaneousSpeed;

        this.InstantaneousCadence = InstantaneousCadence;

        this.InstantaneousPower = InstantaneousPower;

        this.HeartRateBPM = HeartRateBPM;

        this.WheelRevolutionData = WheelRevolutionData;

        this.CrankRevolutionData = CrankRevolutionData;
    }
}
[System.Serializable]
public class DevicesDataList
{
    public ConnectedDeviceData[] allDevicesData;
}
