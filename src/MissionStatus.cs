/// <summary>
/// Names three mission states as string values: uncompleted, completed and finished.
/// </summary>
public class MissionStatus
{
    public static string UNCOMPLETED = "UNCOMPLETED";
    public static string COMPLETED = "COMPLETED";
    public static string FINISHED = "FINISHED";
}
