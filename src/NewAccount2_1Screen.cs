/*
 * Fills the height and weight dropdowns at start and reads back the selected option's text as an
 * integer, falling back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewAccount2_1Screen : MonoBehaviour
{
    [SerializeField]
    private Dropdown dpheight;

    [SerializeField]
    private Dropdown dpWeight;

    private bool isMale = true;

    private void Start()
    {
        MyUtils.AddDataDropdown(dpheight, 120, 220);
        MyUtils.AddDataDropdown(dpWeight, 30, 150);
        // These set option indices, not the height or weight values themselves.
        dpheight.value = 45;
        dpWeight.value = 35;
    }

    public int GetHeight()
    {
        int _height = 0;
        // Returns 0 when the dropdown has no options, or when the selected text does not parse,
        // because TryParse leaves 0 on failure.
        if (dpheight.options.Count > 0)
            int.TryParse(dpheight.options[dpheight.value].text, out _height);
        return _height;
    }

    public int GetWeight()
    {
        int _weight = 0;
        if (dpWeight.options.Count > 0)
            int.TryParse(dpWeight.options[dpWeight.value].text, out _weight);
        return _weight;
    }
}
