/// <summary>
/// A registered player's state in the share ride's lobby list.
/// </summary>
public enum StatusSRPlayer
{
    Wait,
    Joined,
    Ready
}
