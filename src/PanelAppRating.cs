/*
 * Star-rating popup. On each enable it shows every star image, then 0.2 s later hides them and
 * starts accepting taps. Tapping one of the first three stars lights the stars up to it and
 * enables Rate, and a later star calls Rate directly. Rate closes the panel when fewer than four
 * stars are picked; otherwise it opens this app's store page, swaps to the thanks popup and saves
 * a flag per RatePos that IsRate reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelAppRating : MonoBehaviour
{
    [SerializeField] private Button[] listButtonStar;
    [SerializeField] private Image[] listImageStar;
    [SerializeField] private Button buttonRate;
    [SerializeField] private Button buttonLater;
    [SerializeField] private Button buttonThanks;
    [SerializeField] private GameObject popupThanks;
    [SerializeField] private GameObject popupRate;

    private bool activeClick = false;
    private int currentIndex = 0;
    public int RatePos { get; set; }


    void Start()
    {
        // Restores normal time scale, since the WaitForSeconds delay in OnCompleteEffect runs on
        // scaled time.
        Time.timeScale = 1;
        buttonThanks.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
        });
        buttonRate.onClick.AddListener(Rate);
        buttonRate.interactable = false;
        buttonLater.onClick.AddListener(Later);
        for (int i = 0; i < listButtonStar.Length; i++)
        {
            // A copy made per loop pass, so each listener keeps its own star index rather than the
            // loop's final value.
            int index = i;
            listButtonStar[index].onClick.AddListener(() =>
            {
                ItemClick(index);
            });
        }
    }


    private void OnEnable()
    {
        for (int i = 0; i < listImageStar.Length; i++)
        {
            listImageStar[i].gameObject.SetActive(true);
        }
        // The stars stay lit on every enable until this coroutine hides them.
        StartCoroutine("OnCompleteEffect");
    }


    private void Rate()
    {
        //invalid star
        if (currentIndex < 3)
        {
            gameObject.SetActive(false);
            return;
        }
        //điều hướng ra cửa hàng
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        popupThanks.SetActive(true);
        popupRate.SetActive(false);
        FileUtils.SetBool("Rate_" + RatePos.ToString(), true);
    }

    /// <summary>
    /// IsRate
    /// </summary>
    /// <param name="ratePos"></param>
    /// <returns></returns>
    public static bool IsRate(int ratePos)
    {
        return FileUtils.GetBool("Rate_" + ratePos.ToString(), false);
    }

    private void Later()
    {
        this.gameObject.SetActive(false);
    }

    private void ItemClick(int index)
    {
        if (!activeClick)
        {
            return;
        }
        buttonRate.interactable = true;
        currentIndex = index;
        if (currentIndex >= 3)
        {
            Rate();
            return;
        }
        HideAll();
        for (int i = 0; i <= index; i++)
        {
            listImageStar[i].gameObject.SetActive(true);
        }
    }

    private void HideAll()
    {
        for (int i = 0; i < listImageStar.Length; i++)
        {
            listImageStar[i].gameObject.SetActive(false);
        }
    }


    IEnumerator OnCompleteEffect()
    {
        yield return new WaitForSeconds(0.2f);
        activeClick = true;
        HideAll();
    }
}
