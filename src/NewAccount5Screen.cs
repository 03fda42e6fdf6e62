/*
 * Shows one character model at a time from AssetModels, with its logo sprite. The player moves
 * between models with the team buttons, arrow or WASD keys, or OnBackPlayer and OnNextPlayer.
 * playerIndex is the shared state: Start restores it from the "SELECTED_AVATAR" pref, every change
 * rebuilds the model and logo through ShowPlayerByIndex, and GetTeamId returns it. The model is
 * shown and hidden together with this component's enabled state.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
using UniRx.Async;
using Zenject;

public class NewAccount5Screen : MonoBehaviour
{
    [SerializeField]
    private LogoItemV2[] allButonTeams;

    [SerializeField]
    private RuntimeAnimatorController animator;

    [SerializeField]
    private Transform parentModel;

    [SerializeField]
    private SpriteRenderer logoPrefab;

    [SerializeField]
    private Transform logoPos;

    int playerIndex = 0;
    int playerNumber;
    GameObject currentPlayer = null;
    private LogoItemV2 selectedLogo;

    WELVOVEX_teamSelEmb currentLogo;

    void OnEnable()
    {
        currentPlayer?.SetActive(true);
    }

    void OnDisable()
    {
        currentPlayer?.SetActive(false);
    }

    void Start()
    {
        // TotalCharacter bounds keyboard and button navigation.
        playerNumber = AssetModels.Instance.TotalCharacter;

        ShowListLogos();
        playerIndex = PlayerPrefs.GetInt("SELECTED_AVATAR", 0);
        ShowPlayerByIndex(playerIndex);
        // The restored index must be below allButonTeams.Length for this lookup.
        allButonTeams[playerIndex].btnClick.Select();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.UpArrow)
             || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.W))
        {
            OnBackPlayer();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.DownArrow)
                 || Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.S))
        {
            OnNextPlayer();
        }
    }

    void ShowListLogos()
    {
        // Wires only as many buttons as there are both buttons and characters, e.g. 8 buttons and
        // 5 characters wires indices 0 to 4.
        var max = Mathf.Min(allButonTeams.Length, playerNumber);
        for (var i = 0; i < max; i++)
        {
            var logo = allButonTeams[i];
            logo.SetData(i);

            // The lambda captures this iteration's logo. Clicking the team already shown does
            // nothing.
            logo.btnClick.onClick.AddListener(() =>
            {
                if (playerIndex == logo.index)
                    return;

                playerIndex = logo.index;
                ShowPlayerByIndex(playerIndex);
            });
        }

    }

    void ShowPlayerByIndex(int index)
    {
        if (currentPlayer != null)
            Destroy(currentPlayer);
        // With no characters, the old model is removed and nothing replaces it.
        if (playerNumber == 0) return;
        var temp = Instantiate(AssetModels.Instance.GetCharacterAvatarAsset(index).PrefabsModel, parentModel);

        temp.transform.localScale = Vector3.one * 0.82f;
        temp.transform.localPosition = new Vector3(-0.09243247f, 0.575f, -0.02894764f);
        temp.transform.eulerAngles = new Vector3(0, -45, 0);

        temp.GetComponentInChildren<Animator>().runtimeAnimatorController = animator;
        currentPlayer = temp;

        if (selectedLogo != null)
        {
            selectedLogo.UnSelect();
        }
        // A character index past the button array leaves no button highlighted.
        selectedLogo = index < allButonTeams.Length ? allButonTeams[index] : null;
        if (selectedLogo != null)
            selectedLogo.Select();

        // The outgoing logo fades, then is destroyed after its interval. tempLogo holds it because
        // currentLogo is replaced below before the callback runs.
        if (currentLogo)
        {
            var tempLogo = currentLogo;
            tempLogo.onFadeout();
            CoroutineUtils.CreateCoroutine(currentLogo.interval, () =>
            {
                Destroy(tempLogo.gameObject);
            });
        }

        var newLogo = Instantiate(logoPrefab, parentModel);
        newLogo.transform.position = logoPos.position;
        newLogo.transform.localScale = logoPos.localScale;
        newLogo.sprite = AssetModels.Instance.GetCharacterAvatarAsset(index).LogoBlack;
        currentLogo = newLogo.GetComponent<WELVOVEX_teamSelEmb>();
    }

    /// <summary>
    /// Stops at 0 without wrapping, and plays the click only when the index actually moves.
    /// </summary>
    public void OnBackPlayer()
    {
        if (playerIndex == 0) return;
        playerIndex--;
        ShowPlayerByIndex(playerIndex);
        SoundManager.Instance.Play(SE.CLICK_01);
    }

    public void OnNextPlayer()
    {
        // Stops at playerNumber - 1 without wrapping.
        if (playerIndex == playerNumber - 1) return;
        playerIndex++;
        ShowPlayerByIndex(playerIndex);
        SoundManager.Instance.Play(SE.CLICK_01);
    }

    void OnClickBack()
    {
    }

    void OnClickNext()
    {
        // Stores the choice both in PlayerManager and in the pref that Start reads next time.
        SingletonMonoBehaviour<PlayerManager>.Instance.IndexAvatarLocal = playerIndex;
        PlayerPrefs.SetInt("SELECTED_AVATAR", playerIndex);
        PlayerPrefs.Save();
    }

    public int GetTeamId()
    {
        Debug.Log(string.Format("Selected: {0}", playerIndex));
        return playerIndex;
    }
}
