/*
 * Sizes the required RawImage once, on Start, through SizeToParent(0f).
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class PreserveAspectRawImage : MonoBehaviour
{
    void Start()
    {
        GetComponent<RawImage>().SizeToParent(0f);
    }
}
