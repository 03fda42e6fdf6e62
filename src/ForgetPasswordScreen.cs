/*
 * Runs the reset flow as a small state machine. currentStep decides which of the three panels is
 * active and which async method Next starts, and isSending rejects presses while a server call is
 * awaited. The address from the mail step is reused by the token check and handed to the password
 * panel, and the token verified in the second step is sent with the new password, so the steps
 * must run in this order.
 */
using System;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using static Networking.Api;
using Networking.v1_0;

/// <summary>
/// The password reset of the title screen, in three steps: the e-mail address (PW_Getmail) gets a
/// reset mail with a token, the token is checked, then the new password (PW_GetPassword) is set.
/// The Next button, or Enter through LoginScreen, runs the current step; Back goes one step back,
/// and from the first step back to the login panel.
/// </summary>
public class ForgetPasswordScreen : MonoBehaviour
{
    [SerializeField] private PW_Getmail getMail;
    [SerializeField] private GameObject tokenPanel;
    [SerializeField] private InputField inputToken;
    [SerializeField] private PW_GetPassword getPassword;
    [SerializeField] private Button btnNext;
    [SerializeField] private Button btnBack;
    [SerializeField] private GameObject loginPanel;

    /// <summary>
    /// Keep these in step order: OnBack reaches the previous step by subtracting one, so Password
    /// goes to Token and Token to Mail.
    /// </summary>
    private enum Step { Mail, Token, Password }

    private Step currentStep;
    private bool isSending;
    private string mail;
    private string token;

    private void Start()
    {
        // Listeners are added once here, while OnEnable resets the step each time the panel is
        // shown.
        btnNext.onClick.AddListener(OnRequestToken);
        btnBack.onClick.AddListener(OnBack);
    }

    private void OnEnable()
    {
        // Showing the panel again restarts at the address step; the stored mail and token stay but
        // are overwritten before they are used again.
        ShowStep(Step.Mail);
    }

    /// <summary>Runs the current step, once at a time.</summary>
    public void OnRequestToken()
    {
        if (isSending)
        {
            return;
        }
        switch (currentStep)
        {
            case Step.Mail:
                SendMail().Forget();
                break;
            case Step.Token:
                CheckToken().Forget();
                break;
            case Step.Password:
                SendPassword().Forget();
                break;
        }
    }

    private async UniTask SendMail()
    {
        if (!getMail.CheckField())
        {
            ShowError(StringManager.MISSING_VALUE);
            return;
        }
        if (!getMail.CheckMailFormat())
        {
            ShowError("メールアドレスの形式が正しくありません");
            return;
        }
        // The flag is cleared only after the awaited call returns, so a second press during the
        // call does nothing.
        isSending = true;
        mail = getMail.GetMail();
        await Auth.SendEmailResetPW(new PostResetPassword.PostObject { Email = mail });
        isSending = false;
        // Clears a token typed before, for example after going back and asking for another mail.
        inputToken.text = string.Empty;
        ShowStep(Step.Token);
    }

    private async UniTask CheckToken()
    {
        if (string.IsNullOrEmpty(inputToken.text))
        {
            ShowError(StringManager.MISSING_VALUE);
            return;
        }
        isSending = true;
        var valid = await Auth.VerifyResetPassword(inputToken.text, mail);
        isSending = false;
        if (!valid)
        {
            ShowError(StringManager.TOKEN_VERIFY_FAIL);
            return;
        }
        // The verified token is kept apart from the input field, so the reset uses the value the
        // server accepted.
        token = inputToken.text;
        getPassword.SetMailValue(mail);
        ShowStep(Step.Password);
    }

    private async UniTask SendPassword()
    {
        if (!getPassword.CheckField())
        {
            ShowError(StringManager.MISSING_VALUE);
            return;
        }
        if (!getPassword.CheckInput())
        {
            ShowError(StringManager.PASSWORD_NOT_MATCH);
            return;
        }
        if (!getPassword.ValidatePassword())
        {
            ShowError(StringManager.PASSWORD_INVALID_FORMAT);
            return;
        }
        isSending = true;
        var done = await Auth.ResetPassword(new PutResetPassword.PostObject { Password = getPassword.GetNewPassword() }, token);
        isSending = false;
        // A refused reset is shown with the token failure message.
        if (!done)
        {
            ShowError(StringManager.TOKEN_VERIFY_FAIL);
            return;
        }
        UIPopupManager.CreatePopup<UIPopupBase>("パスワードを変更しました。新しいパスワードでログインしてください。", BackToLogin)
            ?.SetTitle(StringManager.TITLE_RESET_PASSWORD);
    }

    private void OnBack()
    {
        if (currentStep == Step.Mail)
        {
            BackToLogin();
        }
        else
        {
            // Going back from Password needs the token to be checked again before the password
            // panel returns.
            ShowStep(currentStep - 1);
        }
    }

    private void BackToLogin()
    {
        StartCoroutine(FadeController.Instance.ScreenTransit(gameObject, loginPanel, true, 0f, true));
    }

    private void ShowStep(Step step)
    {
        currentStep = step;
        getMail.gameObject.SetActive(step == Step.Mail);
        tokenPanel.SetActive(step == Step.Token);
        getPassword.gameObject.SetActive(step == Step.Password);
    }

    private static void ShowError(string message)
    {
        // CreatePopup can return null, and then no title is set.
        UIPopupManager.CreatePopup<UIPopupBase>(message, null)?.SetTitle(StringManager.TITLE_RESET_PASSWORD);
    }
}
