/// <summary>
/// Kinds of app use, as RuntimeData.user.type values: PRODUCT is the app a rider rides with (type 0).
/// </summary>
public static class Define
{
    public enum TentonType
    {
        PRODUCT = 0,
    }
}
