/*
 * Reads a new password and its confirmation from two input fields and offers separate checks for
 * callers to combine: both fields filled, both entries equal, and the new one matching the format
 * rule. It also shows a recovery mail address handed in by the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.Serialization;

public class PW_GetPassword : MonoBehaviour
{
    [SerializeField]
    private InputField newPW;
    [SerializeField]
    private InputField confirmPW;
    [SerializeField]
    private Text RecoveryMail;

    /// <summary>
    /// Requires 8 to 16 characters with at least one lowercase letter, one uppercase letter, one
    /// digit and one listed symbol. "Abcdef1!" matches, but "abcdef1!" fails because it has no
    /// uppercase letter.
    /// </summary>
    Regex passwordFormat = new Regex( @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*?[#?!@$%^&*-]).{8,16}$");

    public void SetMailValue(string value)
    {
        RecoveryMail.text = value;
    }

    public string GetNewPassword()
    {
        return newPW.text;
    }

    public bool CheckInput()
    {
        if (string.Compare(newPW.text, confirmPW.text) != 0)
        {
            return false;
        }

        return true;
    }

    public bool CheckField()
    {
        if (string.IsNullOrEmpty(newPW.text) || string.IsNullOrEmpty(confirmPW.text))
        {
            return false;
        }

        return true;
    }

    public bool ValidatePassword()
    {
        return passwordFormat.IsMatch(newPW.text);
    }
}
