using System.Collections;
using UnityEngine;

/// <summary>
/// The team emblem shown behind the chosen character: it fades in when it appears and fades out
/// over interval seconds when another team is chosen.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class WELVOVEX_teamSelEmb : MonoBehaviour
{
    public float interval = 0.3f;

    private SpriteRenderer m_renderer;

    private void Awake()
    {
        m_renderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        StartCoroutine(Fade(0f, 1f));
    }

    public void onFadeout()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(m_renderer.color.a, 0f));
    }

    private IEnumerator Fade(float from, float to)
    {
        for (float t = 0; t < interval; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, t / interval));
            yield return null;
        }
        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        var color = m_renderer.color;
        color.a = alpha;
        m_renderer.color = color;
    }
}
