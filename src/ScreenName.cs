/*
 * Holds screen display names as Japanese text in static string fields for friend request boxes,
 * home, mail, device connection and map selection; each can be reassigned at runtime.
 */
using UnityEngine;

public class ScreenName
{
    public static string ACCEPT_FRIEND = "フレンド申請受信箱";
    public static string REQUEST_FRIEND = "フレンド申請送信箱";
    public static string HOME = "ホーム";
    public static string MAIL = "メールボックス";

    //sprits stick connecting
    public static string CONNECT_DEVICE = "トレーナー接続";

    //Map
    public static string MAP_FREE_RIDE = "コース選択";
    public static string MAP_RACE = "レース選択";
    public static string MAP_EVENT = "イベント選択";
    public static string MAP_TRAINNING = "トレーニングコース選択";
}
