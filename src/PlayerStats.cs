/*
 * Exposes BLE bike readings for speed, cadence, power and heart rate as properties. Each getter
 * reads the BLEManager singleton and caches the value in its backing field. In demo mode, speed
 * and watt return the last value set instead, while cadence and heart rate read BLE regardless.
 */
using System;
using Zenject;
using Galvivio;
public class PlayerStats {

    public Action<float> OnSpeedChange;
    private float speed;
    public float Speed {
        get {
            if (SingletonMonoBehaviour<BLEManager>.Instance.IsDemo)
                return speed;
            speed = SingletonMonoBehaviour<BLEManager>.Instance.GetCycleSpeed();
            return speed;
        }
        set { speed = value; }
    }

    public Action<float> OnCadenceChange;
    private float cadence;
    public float Cadence {
        get {
            cadence = SingletonMonoBehaviour<BLEManager>.Instance.GetCadence();
            return cadence;
        }
        set {
            cadence = value;
        }
    }

    public Action<int> OnCaloChange;
    private int watt;
    public int Watt {
        get {
            if (SingletonMonoBehaviour<BLEManager>.Instance.IsDemo)
                return watt;
            var newWatt = SingletonMonoBehaviour<BLEManager>.Instance.GetWatt();
            return (int?)newWatt ?? watt;
        }
        set { watt = value; }
    }

    public Action<float> OnHeartRateChange;
    public float heartRate;
    public float HeartRate {
        get {
            heartRate = SingletonMonoBehaviour<BLEManager>.Instance.GetHeartRate();
            return heartRate;
        }
        set {
            heartRate =  value;
        }
    }

    public float power;
    /// <summary>
    /// Divides the power field by weight, for example 300 / 75 = 4; a weight of 0 gives infinity or
    /// NaN under float division.
    /// </summary>
    public float GetPWR(float weight) {
        return power / weight;
    }
}
