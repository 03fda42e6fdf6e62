using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local rider's readings beside the altitude chart: distance ridden and left (km), the time left (minutes) and
/// a panel that follows the rider's marker along the chart.
/// </summary>
public class AltitudeStatsManager : MonoBehaviour
{
    [SerializeField] private RectTransform statPanel;
    [SerializeField] private Text txtDistance;
    [SerializeField] private Text txtRemainDistance;
    [SerializeField] private Text txtTimeRemain;

    public void updatePlayerStatPos(float x)
    {
        var pos = statPanel.anchoredPosition;
        pos.x = x;
        statPanel.anchoredPosition = pos;
    }

    public void SetPlayerDistance(float km)
    {
        txtDistance.text = string.Format("{0:0.00}km", km).Replace(',', '.');
    }

    public void SetPlayerRemainDistance(float km)
    {
        txtRemainDistance.text = string.Format("{0:0.00}km", Mathf.Max(0, km)).Replace(',', '.');
    }

    public void SetTimeRemain(float minutes)
    {
        txtTimeRemain.text = MyUtils.ConvertSecoundToTime(Mathf.Max(0, Mathf.RoundToInt(minutes * 60)), true);
    }
}
