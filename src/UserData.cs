/*
 * Holds access and refresh tokens, a Twitter token pair, user info and an integer type.
 */
using System.ComponentModel.Design.Serialization;
using UnityEngine;

public class UserData
{
    public string AccessToken;
    public string RefreshToken;
    public string TwitterAccessToken;
    public string TwitterRefreshToken;
    public UserInfo info;
    public int type;
}
