using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the application version on the title screen: the version StartScreen stored under
/// StringManager.VERSION_KEY, or the build's own before any is stored.
/// </summary>
[RequireComponent(typeof(Text))]
public class ShowVersionText : MonoBehaviour
{
    [SerializeField] private Text txtVersion;

    private void Start()
    {
        UpdateVersion();
    }

    public void UpdateVersion()
    {
        if (txtVersion == null)
        {
            txtVersion = GetComponent<Text>();
        }
        txtVersion.text = "Ver." + PlayerPrefs.GetString(StringManager.VERSION_KEY, Application.version);
    }
}
