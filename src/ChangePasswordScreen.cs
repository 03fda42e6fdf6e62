using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using static Networking.Api;
using Networking.v1_0;

/// <summary>
/// The password change of the options: the current password, and the new one twice
/// (PW_GetPassword checks them as the reset does). A remembered password follows the change, so
/// Start on the remembered account keeps working.
/// </summary>
public class ChangePasswordScreen : MonoBehaviour
{
    [SerializeField] private InputField inputCurrentPassword;
    [SerializeField] private PW_GetPassword newPassword;
    [SerializeField] private Button btnChange;
    [SerializeField] private Button btnClose;

    /// <summary>
    /// Set while the request is in flight, so a second tap on Change does nothing until the reply
    /// arrives.
    /// </summary>
    private bool isSending;

    private void Start()
    {
        btnChange.onClick.AddListener(() => ChangePassword().Forget());
        btnClose.onClick.AddListener(Close);
    }

    private async UniTask ChangePassword()
    {
        if (isSending)
        {
            return;
        }
        // The checks run in this order so the popup names the first problem: a missing field, then
        // a mismatch, then the format.
        if (string.IsNullOrEmpty(inputCurrentPassword.text) || !newPassword.CheckField())
        {
            ShowPopup(StringManager.MISSING_VALUE);
            return;
        }
        if (!newPassword.CheckInput())
        {
            ShowPopup(StringManager.PASSWORD_NOT_MATCH);
            return;
        }
        if (!newPassword.ValidatePassword())
        {
            ShowPopup(StringManager.PASSWORD_INVALID_FORMAT);
            return;
        }
        isSending = true;
        var changed = await Auth.ChangePassword(new PostChangePasswordRequest.PostObject
        {
            Password = inputCurrentPassword.text,
            NewPassword = newPassword.GetNewPassword()
        });
        isSending = false;
        if (!changed)
        {
            ShowPopup("現在のパスワードが正しくありません。");
            return;
        }
        // The new password is stored only when one was remembered before, so an account that was
        // not remembered stays that way.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("USER_PASSWORD", "")))
        {
            PlayerPrefs.SetString("USER_PASSWORD", newPassword.GetNewPassword());
        }
        // The screen closes only when the popup is confirmed.
        ShowPopup("パスワードを変更しました。", Close);
    }

    private void Close()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject, true));
    }

    private static void ShowPopup(string message, System.Action onOk = null)
    {
        UIPopupManager.CreatePopup<UIPopupBase>(message, onOk)?.SetTitle(StringManager.TITLE_RESET_PASSWORD);
    }
}
