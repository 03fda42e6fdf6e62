/*
 * Shows or masks the text of a password input according to a toggle. Start wires the toggle's
 * value changes to Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPassword : MonoBehaviour
{
    [SerializeField] private Toggle toggleShowPassword = default;
    [SerializeField] private InputField inputPassword = default;
    // Start is called before the first frame update
    void Start()
    {
        if (toggleShowPassword != null)
        {
            toggleShowPassword.onValueChanged.AddListener((bool value) =>
            {
                Show(value);
            });
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Show(bool value)
    {
        // A checked toggle switches to plain text, and an unchecked one masks the characters.
        inputPassword.inputType = value ? InputField.InputType.Standard : InputField.InputType.Password;
        // Without this refresh, the visible label would keep the old masking until the text next
        // changes.
        inputPassword.ForceLabelUpdate();
    }

    public void ChangeValueToggle(bool value)
    {
        if (toggleShowPassword != null)
        {
            // Setting isOn to a different value raises onValueChanged, which reaches Show through
            // the listener added in Start.
            toggleShowPassword.isOn = value;
        }
    }
}
