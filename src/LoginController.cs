/// <summary>
/// What the login decides about the signed-in user, as RuntimeData.user.type values: Normal is a rider (type 0);
/// Premium (type 1) is shown the riders' times as well.
/// </summary>
public static class LoginController
{
    public enum UserType
    {
        Normal = 0,
        Premium = 1,
    }
}
