/*
 * Shows a popup by putting the given name into its text and activating it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CustomPopupScanInfo : MonoBehaviour
{
    [SerializeField]
    private Text txtName;
    public void Show(string strName)
    {
        txtName.text = strName;
        gameObject.SetActive(true);
    }
}
