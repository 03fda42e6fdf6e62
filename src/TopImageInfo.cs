/// <summary>
/// Holds one entry read by GetTopDisplayRequest: title and top names and URLs, start and end times
/// kept as text, and an array of music ids.
/// </summary>
public class TopImageInfo {
    public int id;
    public string name;
    public string titleName;
    public string titleUrl;
    public string topName;
    public string topUrl;
    public string startTime;
    public string endTime;
    public int[] musicId;
}
