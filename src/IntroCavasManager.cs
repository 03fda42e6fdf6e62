using System.Collections;
using UnityEngine;

/// <summary>
/// The ride's information canvas: before the start it shows the waiting content (course title, overview, time to
/// the start); DisplayIntroContent switches to the intro content and closes the canvas introSeconds later.
/// </summary>
public class IntroCavasManager : MonoBehaviour
{
    [SerializeField] private GameObject waitingContent;
    [SerializeField] private GameObject introContent;
    [SerializeField] private float introSeconds = 5f;

    public void DisplayIntroContent()
    {
        waitingContent.SetActive(false);
        introContent.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(CloseLater());
    }

    private IEnumerator CloseLater()
    {
        yield return new WaitForSeconds(introSeconds);
        gameObject.SetActive(false);
    }
}
