/*
 * Wires a store category panel's back button to clear the store selection, fade this panel out,
 * and show the main store view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ControllCateItemStore : MonoBehaviour
{
    [SerializeField] int idtype;
    [SerializeField] Button btnBack;
    [SerializeField] StoreScreen _storeScreen;

    void Start()
    {
        btnBack.onClick.AddListener(() =>
        {
            _storeScreen.Unselect();
            StartCoroutine(FadeController.Instance.ScreenFadeOut(gameObject));
            _storeScreen.ShowMainStore();
        });
    }
}
