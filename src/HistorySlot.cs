using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ride of a player's history: the rank reached, the course, the day and the time taken.
/// </summary>
public class HistorySlot : MonoBehaviour
{
    [SerializeField] private Text txtRanking;
    [SerializeField] private Text txtCourseName;
    [SerializeField] private Text txtDate;
    [SerializeField] private Text txtTime;

    public void SetupSlot(int ranking, string courseName, string date, string time)
    {
        txtRanking.text = ranking > 0 ? ranking + "位" : "-";
        txtCourseName.text = courseName;
        txtDate.text = date;
        txtTime.text = time;
    }
}
