/// <summary>
/// The payload of the access token of a social login (the middle part of the JWT), which
/// LoginScreen reads the account's e-mail address from.
/// </summary>
public class decodedData
{
    public string email;
}
