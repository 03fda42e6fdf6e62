/*
 * Decides when the rating panel may open. While enabled it counts TimeLoopController ticks, and
 * after 240 ticks it raises IsCanShowRate, unless the panel has already been shown twice.
 * CheckShowRatePopup then opens the panel, adds one to the show count saved through FileUtils and
 * clears the flag.
 */
using UnityEngine;

public class CheckCanShowPopupRate : SingletonMonoBehaviour<CheckCanShowPopupRate>
{

    private const string keyRating = "key_rate_count";

    [SerializeField] private GameObject panelAppRating;

    /// <summary>
    /// Ticks needed before the flag is raised. Once this is reached, counting stops for the rest of
    /// the session.
    /// </summary>
    private int maxTimeToShowRate = 240;
    private int countTime;
    private bool canCount = true;

    public bool IsCanShowRate { get; set; }

    /// <summary>
    /// nếu đã từng rate r thì .. thôi
    /// </summary>
    private int CountRating
    {
        get { return FileUtils.GetInt(keyRating, 0); }
        set
        {
            FileUtils.SetInt(keyRating, value);
            FileUtils.Save();
        }
    }

    /// <summary>
    /// Check show rate popup
    /// </summary>
    public void CheckShowRatePopup()
    {
        if (IsCanShowRate)
        {
            Debug.Log("Show Rate Popup");
            panelAppRating.gameObject.SetActive(true);
            CountRating++;
            IsCanShowRate = false;
        }
    }


    private void OnEnable()
    {
        TimeLoopController.OnTickUpdate += TickUpdate;
    }


    private void OnDisable()
    {
        TimeLoopController.OnTickUpdate -= TickUpdate;
    }

    void Start()
    {
        countTime = 0;
    }


    /// <summary>
    /// Count time
    /// </summary>
    void TickUpdate()
    {
        // canCount limits triggering to once per session, and a saved count of 2 or more stops it
        // for good.
        if (!canCount || CountRating >= 2)
            return;

        countTime++;
        if (countTime >= maxTimeToShowRate)
        {
            IsCanShowRate = true;
            canCount = false;
        }
    }

}
