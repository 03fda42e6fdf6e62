/*
 * Shows a clickable warning button for one course-setting error and, on click, hides it and opens
 * an error popup whose message is chosen by WarningType. Other code sets WarningType and toggles
 * the button through ShowWarningBox and DisableWarningBox. The click handler is attached in Start,
 * so the button reacts only after this component has started.
 */
using UnityEngine;
using UnityEngine.UI;
public class SRCourseSettingWarning : MonoBehaviour
{
    [SerializeField] Button warningBox;
    /// <summary>
    /// Read when the button is clicked, not when it is shown, so changing it while the box is
    /// visible changes which popup appears.
    /// </summary>
    public ErrorType WarningType;
    // Start is called before the first frame update
    void Start()
    {
        warningBox.onClick.AddListener(WarningBoxClick);
    }
    public void ShowWarningBox()
    {
        warningBox.gameObject.SetActive(true);
    }

    public void DisableWarningBox()
    {
        warningBox.gameObject.SetActive(false);
    }
    void WarningBoxClick()
    {
        // The box is hidden before the popup is created, so one click gives one popup. The box
        // stays hidden until ShowWarningBox is called again.
        warningBox.gameObject.SetActive(false);
        switch (WarningType)
        {
            case ErrorType.StringLength:
                StringLengthWarningPopup();
                break;
            case ErrorType.StringEmpty:
                StringEmptyWarningPopup();
                break;
            case ErrorType.ThumbnailWarning:
                ThumbnailWarningPopup();
                break;
            case ErrorType.ThumbnailFileSize:
                ThumbnailSizeWarningPopup();
                break;
            case ErrorType.StartDateWarning:
                StartDateWarningPopup();
                break;
            case ErrorType.StartTimeWarning:
                StartTimeWarningPopup();
                break;
            case ErrorType.MaxParticipant:
                MaxParticipantWarningPopup();
                break;
            case ErrorType.MinParticipant:
                MinParticipantWarningPopup();
                break;
            case ErrorType.MinOverMax:
                MinOverMaxWarningPopup();
                break;
            case ErrorType.NegativePoint:
                NegativeValueWarning();
                break;
            case ErrorType.TimeFormat:
                TimeLimitValueWarning();
                break;
            case ErrorType.TimeLimitConfig:
                TimeLimitConfigWarning();
                break;
            // An ErrorType value with no case here only hides the box and opens no popup.
            default:
                break;
        }
    }
    private void StringLengthWarningPopup()
    {
        // Every popup in this class uses the same title text; only the message changes with the
        // error type.
        UIPopupManager.CreatePopup<UIPopupBase>("255文字を超えて入力しないでください。").SetTitle("エラー");
    }
    void StringEmptyWarningPopup()
    {
        // Unlike the other cases, the message for an empty value comes from StringManager rather
        // than a literal.
        UIPopupManager.CreatePopup<UIPopupBase>(StringManager.MISSING_VALUE).SetTitle("エラー");
    }
    void ThumbnailWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("画像のフォーマットが対応していません。").SetTitle("エラー");
    }
    void ThumbnailSizeWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("5MB未満のファイルしかアップロードできません。").SetTitle("エラー");
    }
    void StartDateWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("シェアライドを作成するのは最大でも1か月前までです。").SetTitle("エラー");
    }
    void StartTimeWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("開催時間は現在時刻の5分後以降に設定してください。").SetTitle("エラー");
    }
    void MaxParticipantWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("参加上限人数は20人まで設定ください。").SetTitle("エラー");
    }

    void MinParticipantWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("最低参加人数は2人から設定ください。").SetTitle("エラー");
    }

    void MinOverMaxWarningPopup()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("最低参加人数は最大参加人数より小さい値を入力してください。").SetTitle("エラー");
    }

    void NegativeValueWarning()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("スコア設定に誤りがあります。").SetTitle("エラー");
    }

    void TimeLimitValueWarning()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("目標タイム設定に誤りがあります。").SetTitle("エラー");
    }

    void TimeLimitConfigWarning()
    {
        UIPopupManager.CreatePopup<UIPopupBase>("目標タイムと目標タイムスコアを両方に入力してください。").SetTitle("エラー");
    }
}
