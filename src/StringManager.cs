/*
 * Holds user-facing Japanese message text, some with a {0} placeholder for string.Format, and path
 * format strings whose {0} is a base directory that SoundManager fills with
 * Application.persistentDataPath.
 */
using UnityEngine;

public class StringManager
{
    //File Config PATH
    public const string VERSION_KEY = "version";

    //common popup

    public const string MESSEGE_QUIT = "ゲームを終了します。よろしいですか？";
    public const string TITLE_QUIT = "ゲーム終了";
    public const string TITLE_ERROR_NAME = "ニックネーム入力";
    public const string MSG_ERROR_NAME = "16文字までに入力してください。";

    //redibuto connect
    public const string TITLE_BLE_OFF = "接続状態(ON/OFF)を確認";
    public const string MSG_BLE_OFF = "Bluetoothの接続が確認できません。端末のBluetoothの状態を確認して再度お試しください。";
    public const string SCAN_EMPTY_DEVICE = "デバイスは検出されませんでした。";
    public const string SCAN_EMPTY_DEVICE_TITLE = "デバイス設定";

    public const string PAYMENT_ERROR = "エラーが発生し、課金できませんでした。";
    public const string PAYMENT_TITLE = "お支払い確認";

    //Login

    public static string TITLE_LOGIN_FAIL = "ログインに失敗しました!";

    //Register

    public static string TITLE_REGISTER_SUCCESS = "登録に成功しました。";
    public static string TITLE_REGISTER_FAIL = "登録に失敗しました";
    public static string TITLE_RESET_PASSWORD = "パスワード変更";
    public static string EMAIL_NOT_MATCH = "メールアドレスと確認用メールアドレスは一致しません。";
    public static string PASSWORD_NOT_MATCH = "パスワードと確認用パスワード一致しません。";
    public static string MISSING_VALUE = "すべてのフィールドに入力してください。";
    public static string TOKEN_VERIFY_FAIL = "認証コードは無効です。";
    public static string PASSWORD_INVALID_FORMAT = "8文字以上16文字以内で、文字の種類(大文字、小文字、数字、記号)を3種類以上含めてください。";

    public static string REGISTER_SUCCESS = "登録に成功しました！";

    /// <summary>
    /// const strings are copied into each caller at compile time, while the static ones can be
    /// reassigned at runtime.
    /// </summary>
    public const string NO_INTERNET = "インターネットに接続できません。\n接続状況をご確認ください。";
    public const string ACCESS_SERVER = "サーバーにアクセスできません。\nしばらく時間をおいてからアクセスしてください。";

    public static string DOWNLOAD_FAIL = "エラー";
    public static string DOWNLOAD_SUCCESS = "ダウンロード完了";
    public static string DOWNLOADING = "ダウンロード中….";
    public static string DOWNLOAD = "ダウンロード";
    public static string CANCEL_DOWNLOAD = "キャンセル";

    public static string SUCCESS = "完了";
    public const string LOGIN_ANOTHER = "別の端末でログインされました。\nログイン画面に戻ります。";

    public static string INSPECTING = "を見学中";

    /// <summary>
    /// string.Format fills {0} with the value to show.
    /// </summary>
    public static string RESULT_BEST_RUN_TIME = "自分ベスト: {0}";
    public static string RESULT_RUN_TIME = "タイム: {0}";
    public static string RESULT_DISTANCE = "走行距離: {0}";
    public static string RESULT_CALORIES = "カロリー: {0}";

    public const string VIDEO_DECODE_FAIL = "この動画はお使いの端末に対応していません。別の動画をダウンロードして再度お試しください。";

    //File Configs PATH
    public static string VIDEO_DATA_PATH = "{0}/Courses/Datas/{1}.json";
    /// <summary>
    /// Videos are stored as &lt;id&gt;.mp4 in a Courses/Videos folder under the base directory
    /// passed as {0}.
    /// </summary>
    public static string VIDEO_PATH = "{0}/Courses/Videos/{1}.mp4";
    /// <summary>
    /// Takes three arguments: the base directory, a subfolder name and a file name.
    /// </summary>
    public static string IMAGE_360_PATH = "{0}/Courses/Image360/{1}/{2}.png";
    /// <summary>
    /// With base B and id 12 this gives B/Music/12.mp3; SoundManager deletes, downloads and loads
    /// music by this path.
    /// </summary>
    public static string MUSIC_PATH = "{0}/Music/{1}.mp3";
    /// <summary>
    /// SoundManager creates this folder if it is absent and scans it for saved music ids.
    /// </summary>
    public static string MUSIC_PAR_PATH = "{0}/Music";
}
