using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tabs at the bottom left of the share-ride lobby: the players, the garage and the devices. A
/// tab opens its screen over the lobby (the players tab closes the other two) and raises its event.
/// </summary>
public class LeftBottomJoinSR : MonoBehaviour
{
    [SerializeField] private Button btnPlayers;
    [SerializeField] private Button btnGarage;
    [SerializeField] private Button btnDevices;

    public event Action OnClickBtnPlayers;
    public event Action OnClickBtnGarage;
    public event Action OnClickBtnDevices;

    private void Start()
    {
        btnPlayers.onClick.AddListener(() =>
        {
            ScreenManager.Instance.OpenGarageScreen(false);
            ScreenManager.Instance.OpenConnectDevicePopup(false);
            OnClickBtnPlayers?.Invoke();
        });
        btnGarage.onClick.AddListener(() =>
        {
            ScreenManager.Instance.OpenConnectDevicePopup(false);
            ScreenManager.Instance.OpenGarageScreen(true);
            OnClickBtnGarage?.Invoke();
        });
        btnDevices.onClick.AddListener(() =>
        {
            ScreenManager.Instance.OpenGarageScreen(false);
            ScreenManager.Instance.OpenConnectDevicePopup(true);
            OnClickBtnDevices?.Invoke();
        });
    }
}
