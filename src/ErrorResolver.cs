using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shows the errors the app cannot go on from and sends the user back to the title. The code of
/// the last error is kept for the title screen to act on (401 takes it straight to the login) until
/// ClearError.
/// </summary>
public class ErrorResolver
{
    private static int currentErrorCode;

    public int CurrentErrorCode => currentErrorCode;

    public void ClearError()
    {
        currentErrorCode = 0;
    }

    /// <summary>
    /// Records the error code and shows the message; OK returns to the title scene (build index 0).
    /// </summary>
    public static void CallError(string title, string message, int errorCode = 0)
    {
        currentErrorCode = errorCode;
        Debug.LogError($"{title}: {message}");

        if (UIPopupManager.Instance == null)
        {
            SceneManager.LoadScene(0);
            return;
        }
        UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", message, () => SceneManager.LoadScene(0))
            .SetTitle(title);
    }
}
