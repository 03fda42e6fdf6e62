/*
 * Hides canvasPar five seconds after each enable. Disabling this object first stops the coroutine,
 * so that timer never fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickOverBlackLine : MonoBehaviour
{
    public GameObject canvasPar;

    private void OnEnable()
    {
        StartCoroutine(TurnOffPopupAfterDelay());
    }

    private IEnumerator TurnOffPopupAfterDelay()
    {
        yield return new WaitForSeconds(5);
        if (canvasPar != null)
        {
            canvasPar.SetActive(false);
        }
    }
}
