/*
 * Shows the course name and live speed, cadence, calories and heart rate. Handlers attach to the
 * player stats and course-encoder events in OnEnable and detach in OnDisable, and Start pushes the
 * current values once. The speed handler also starts or stops the bicycle sound when speed crosses
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsComponent : MonoBehaviour
{
    [SerializeField] private Text nameCourse;
    [SerializeField] private OilGaugeCustom speed;
    [SerializeField] private OilGaugeCustom cadence;
    [SerializeField] private WavecircleCustom calo;
    [SerializeField] private Text heart;
    /// <summary>
    /// Holds the last speed passed to OnSpeedChange. It starts at 0, so the first positive speed
    /// starts the sound.
    /// </summary>
    float preSpeed;

    void OnEnable()
    {
        GameController.playerStats.OnSpeedChange += OnSpeedChange;
        GameController.playerStats.OnCaloChange += OnCaloChange;
        GameController.playerStats.OnHeartRateChange += OnHeartRateChange;
        GameController.playerStats.OnCadenceChange += OnCadenceChange;
        CourseDataEncoder.OnCreateDataVideoSuccess += OnReady;
    }

    void OnDisable()
    {
        GameController.playerStats.OnSpeedChange -= OnSpeedChange;
        GameController.playerStats.OnCaloChange -= OnCaloChange;
        GameController.playerStats.OnHeartRateChange -= OnHeartRateChange;
        GameController.playerStats.OnCadenceChange -= OnCadenceChange;
        CourseDataEncoder.OnCreateDataVideoSuccess -= OnReady;
    }

    void OnReady()
    {
        if (SingletonMonoBehaviour<CourseDataEncoder>.Instance.courseInfo != null)
        {
            nameCourse.text = SingletonMonoBehaviour<CourseDataEncoder>.Instance.courseInfo.Name;
        }
    }

    void OnSpeedChange(float s)
    {
        speed.UpdateData(s);
        // This call must come before preSpeed is overwritten, because the sound check compares the
        // new speed with the previous one.
        PlayBicycleRunSound(s);
        preSpeed = s;
    }

    void OnCadenceChange(float c)
    {
        cadence.UpdateData(c);
    }

    void OnHeartRateChange(float hr)
    {
        heart.text = hr.ToString();
    }

    void OnCaloChange(int c)
    {
        calo.UpdateData(c);
    }

    // Start is called before the first frame update
    void Start()
    {
        OnSpeedChange(GameController.playerStats.Speed);
        OnCadenceChange(GameController.playerStats.Cadence);
        // The calorie gauge gets Watt scaled by this constant and truncated. For example, a Watt
        // of 200 gives 171.97, which is shown as 171.
        OnCaloChange((int)(GameController.playerStats.Watt * 0.8598452f));
        OnHeartRateChange(GameController.playerStats.HeartRate);
    }

    void PlayBicycleRunSound(float value)
    {
        // Acts only on crossings of zero. A change from 0 to 12 starts the sound, 12 to 15 does
        // nothing, and 15 to 0 stops it.
        if (value > 0 && preSpeed <= 0)
        {
            SoundManager.Instance.PlayBicycleRunMusic(0);
        }
        else if (value <= 0 && preSpeed > 0)
        {
            SoundManager.Instance.StopBicycleRunMusic();
        }
    }

}
