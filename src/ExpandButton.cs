using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "more" button under a watched video's description: a click opens the whole description and the next
/// closes it again. ResetValue closes it, so each video starts with the description closed.
/// </summary>
public class ExpandButton : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private GameObject expandContent;
    [SerializeField] private Text label;
    [SerializeField] private string textExpand = "もっと見る";
    [SerializeField] private string textCollapse = "閉じる";

    public bool IsExpanded { get; private set; }

    private void Start()
    {
        button.onClick.AddListener(() => SetExpanded(!IsExpanded));
    }

    public void ResetValue()
    {
        SetExpanded(false);
    }

    private void SetExpanded(bool expanded)
    {
        IsExpanded = expanded;
        if (expandContent != null)
        {
            expandContent.SetActive(expanded);
        }
        if (label != null)
        {
            label.text = expanded ? textCollapse : textExpand;
        }
    }
}
