using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The countdown of the event and race start notification. Once TimerOn is set, it counts duration
/// seconds down (shown in txtTime, if any), then switches itself off and plays the notification's
/// "Out" animation.
/// </summary>
public class Timer : MonoBehaviour
{
    [SerializeField] private float duration = 30f;
    [SerializeField] private Text txtTime;

    private bool timerOn;
    private float remaining;

    public bool TimerOn
    {
        get => timerOn;
        set
        {
            timerOn = value;
            if (value)
            {
                remaining = duration;
            }
        }
    }

    private void Update()
    {
        if (!timerOn)
        {
            return;
        }

        remaining -= Time.deltaTime;
        if (txtTime != null)
        {
            txtTime.text = Mathf.CeilToInt(Mathf.Max(remaining, 0f)).ToString();
        }

        if (remaining <= 0f)
        {
            timerOn = false;
            var animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("Out");
            }
        }
    }
}
