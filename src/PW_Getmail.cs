using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
public class PW_Getmail : MonoBehaviour
{
    [SerializeField]
    private InputField inputMail;

    /// <summary>
    /// The ignore-case option is set, so letters of either case match, and the domain needs at least
    /// one dot.
    /// </summary>
    Regex mailFormat = new Regex(@"^[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?$", RegexOptions.IgnoreCase);

    public string GetMail()
    {
        return inputMail.text;
    }

    public bool CheckField()
    {
        if (string.IsNullOrEmpty(inputMail.text))
        {
            return false;
        }

        return true;
    }

    public bool CheckMailFormat()
    {
            return mailFormat.IsMatch(inputMail.text);
    }
}
