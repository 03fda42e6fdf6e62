/*
 * Estimates calories burned during a ride from elapsed time, speed and cadence using MET values.
 * Update picks an activity code; when the code changes, it banks the calories of the segment that
 * just ended and starts a new segment at the current time. The published value is the banked total
 * plus the running segment, rounded up. GetKcal turns the current code into METs and multiplies
 * them by hours, body weight and 1.05.
 */
using WELVOVEX;
using UnityEngine;

public class EnergyConvertHandler
{
    private readonly ReactiveProperty<float> m_kcalProperty = new ReactiveProperty<float>();
    public IReadOnlyReactiveProperty<float> KcalProperty { get { return m_kcalProperty; } }

    public enum ActivityType
    {
        General = 0,
        Race = 1,
        FreeRide = 2,
        RideToWork = 3,
    }

    public enum GeometryType
    {
        PavedRoad = 0,
        Unpavedroad = 1,
        Mountain = 2,
        UpHill = 3,
        Motocross = 4
    }
    private ActivityType m_activityType;
    private GeometryType m_geometryType;

    private float m_mets, m_metCode, m_seconds, m_weight, m_speed, m_cadence;
    /// <summary>
    /// m_metCode starts at 0, so the first non-zero code banks nothing and starts its segment at
    /// that call's seconds.
    /// </summary>
    private float m_startTime, m_totalKcal;
    public EnergyConvertHandler(float weight, ActivityType activityType = ActivityType.General, GeometryType geometryType = GeometryType.PavedRoad)
    {
        m_weight = weight;
        m_activityType = activityType;
        m_geometryType = geometryType;
    }

    public void Update(float seconds, float speed, float cadence, bool isDemo = false)
    {
        int metCode;
        // Only free rides on paved road are banded by speed, and every other combination uses
        // 1010; speeds in the gaps between bands, such as 16.05, reach the last else and also get
        // 1010.
        if (m_activityType == ActivityType.FreeRide && m_geometryType == GeometryType.PavedRoad)
        {
            if (speed < 1) metCode = 0;
            else if (speed >= 1 && speed < 8.9f) metCode = 1018;
            else if (speed >= 8.9f && speed <= 16) metCode = 1019;
            else if (speed >= 16.1f && speed <= 19.2f) metCode = 1020;
            else if (speed >= 19.3f && speed <= 22.4f) metCode = 1030;
            else if (speed >= 22.5f && speed <= 25.6f) metCode = 1040;
            else if (speed >= 25.7f && speed <= 32.2f) metCode = 1050;
            else if (speed >= 32.3f) metCode = 1060;
            else metCode = 1010;
        }
        else metCode = 1010;
            m_speed = speed;
            m_cadence = cadence;
        // Outside demo mode a zero cadence forces code 0, which is 0 METs, so time spent not
        // pedalling adds nothing.
        if (!isDemo && m_cadence == 0)
            metCode = 0;
        m_seconds = seconds;
        // m_seconds must be set first, because GetKcal measures the closing segment up to the
        // current time with the old code and start time.
        if (metCode != m_metCode)
        {
            m_totalKcal += GetKcal();
            m_metCode = metCode;
            m_startTime = seconds;
        }
        // Example: code 1019 (5.8 METs), 1800 s into the segment and weight 70 give 5.8 * 0.5 * 70
        // * 1.05 = 213.15, published as 214 when nothing is banked yet.
        m_kcalProperty.Value = Mathf.CeilToInt(m_totalKcal + GetKcal());
    }

    float GetKcal() {
        switch (m_metCode)
        {
            case 1003:
                m_mets = 14;
                break;
            case 1004:
                m_mets = 16;
                break;
            case 1008:
            case 1009:
                m_mets = 8.5f;
                break;
            case 1010:
                m_mets = 4f;
                break;
            case 1011:
                m_mets = 6.8f;
                break;
            case 1013:
                m_mets = 5.8f;
                break;
            case 1015:
                m_mets = 7.5f;
                break;
            case 1018:
                m_mets = 3.5f;
                break;
            case 1019:
                m_mets = 5.8f;
                break;
            case 1020:
                m_mets = 6.8f;
                break;
            case 1030:
                m_mets = 8f;
                break;
            case 1040:
                m_mets = 10f;
                break;
            case 1050:
                m_mets = 12f;
                break;
            case 1060:
                m_mets = 15.8f;
                break;
            case 1065:
                m_mets = 8.5f;
                break;
            case 1066:
                m_mets = 9f;
                break;
            case 0:
                m_mets = 0;
                break;
        }
        // seconds is read as a running clock, so the segment length is seconds minus m_startTime;
        // Update only produces codes that appear in this switch.
        return m_mets * ((m_seconds - m_startTime) / 3600f) * m_weight * 1.05f;
    }
}
