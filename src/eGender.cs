/// <summary>
/// The gender values the server stores (UserInfo.gender): 1 male, 2 female. NewAccount4Screen,
/// PlayerInformationController and ModelPlayerComponent read 1 as male.
/// </summary>
public enum eGender
{
    GENDER_MALE = 1,
    GENDER_FEMALE = 2
}
