/// <summary>
/// Names three video states as string values: open, live and end.
/// </summary>
public class VideoStatus
{
    public static string OPEN = "OPEN";
    public static string LIVE = "LIVE";
    public static string END = "END";
}
