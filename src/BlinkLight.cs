/*
 * Flips the enabled state of this object's Halo component every two seconds, in an endless
 * coroutine that Start launches once.
 */
using System.Collections;
using UnityEngine;

public class BlinkLight : MonoBehaviour
{
    private float blinkDuration = 2f;

    void Start()
    {
        StartCoroutine(BlinkLed());
    }

    IEnumerator BlinkLed()
    {
        Component halo = gameObject.GetComponent("Halo");
        while (true)
        {
            ((Behaviour)halo).enabled = !((Behaviour)halo).enabled;
            yield return new WaitForSeconds(blinkDuration);
        }
    }
}
