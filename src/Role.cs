/// <summary>
/// Roles as RuntimeData.user.type values: MANAGER is the one who watches the ride (the spectator, type 1).
/// </summary>
public enum Role
{
    MANAGER = 1,
}
