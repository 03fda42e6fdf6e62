/// <summary>
/// The gender values the server stores (UserInfo.gender): 0 male, 1 female, as CustomPlayer reads them.
/// </summary>
public enum eGender
{
    GENDER_MALE = 0,
    GENDER_FEMALE = 1
}
