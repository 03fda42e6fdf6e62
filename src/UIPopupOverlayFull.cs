/*
 * Connection overlay popup whose yes button stays locked for ten seconds after each enable. It
 * shows a spinning loading indicator and a success button that closes it, and it writes the device
 * name into two labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupOverlayFull : UIPopupBase
{
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] private Text textName1;
    [SerializeField] private Text textName2;
    [SerializeField] private Button btnConnectSuccess;
    [SerializeField] private GameObject objConnectDone;

    protected override void Start()
    {
        base.Start();
        btnConnectSuccess.onClick.AddListener(() =>
        {
            DestroyThisPopup();
        });
    }

    protected override void OnEnable()
    {
        // OnEnable runs at instantiation before Start, and each enable hides the done marker and
        // restarts the ten-second lock.
        objConnectDone.gameObject.SetActive(false);
        buttonYes.interactable = false;
        StartCoroutine("WaitTimeOut");
    }

    System.Collections.IEnumerator WaitTimeOut()
    {
        yield return new WaitForSeconds(10);
        buttonYes.interactable = true;
    }
    public void ActiveConnectSuccess()
    {
        objConnectDone.gameObject.SetActive(true);
    }

    public void DestroyThisPopup()
    {
        DestroyMe();
    }

    public void SetNameDevice(string nameDevice)
    {
        if (textName1)
        {
            textName1.text = nameDevice;
        }
        if (textName2)
        {
            textName2.text = nameDevice;
        }
    }

    protected override void Update()
    {
        // While the yes button is locked, Return does not reach the base's yes handler.
        if (buttonYes.interactable || !Input.GetKeyDown(KeyCode.Return))
        {
            base.Update();
        }
        if (loadingIndicator.activeSelf)
        {
            // Vector3.back times 720 spins the indicator two full turns per second about the
            // negative z axis.
            loadingIndicator.transform.Rotate(Vector3.back * 720 * Time.deltaTime);
        }
    }
}
