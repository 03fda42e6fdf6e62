/*
 * Sends the input field's text to the scroll list's Search when the search button is clicked,
 * adding the click handler on enable and removing it on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchInScroll : MonoBehaviour
{
    [SerializeField] private InputField inputField;
    [SerializeField] private Button Search;
    [SerializeField] private UIScrollBase scroll;

    private bool isSearchBack = false;

    private void OnEnable()
    {
        scroll = this.GetComponent<UIScrollBase>();
        scroll.IsIgnoreReset = false;
        Search.onClick.AddListener(OnSearch);
    }
    private void OnSearch()
    {
        // An empty search goes through once, and further empty clicks are ignored until a
        // non-empty search clears the flag; for example, clicks of empty, empty, 'a', empty search
        // on the first, third and fourth clicks.
        if (isSearchBack && inputField.text == "")
            return;

        if(!isSearchBack && inputField.text == "")
        {
            isSearchBack = true;
        }
        else
        {
            isSearchBack = false;
        }
            scroll.Search(inputField.text);
    }
    private void OnDisable()
    {
        Search.onClick.RemoveListener(OnSearch);
    }
}
