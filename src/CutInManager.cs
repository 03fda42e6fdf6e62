/*
 * Shows a cut-in: loads the image from a URL, sets the message text, then fires the animator's
 * "isShow" trigger to play it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutInManager : MonoBehaviour
{
    [SerializeField] private LoadOnlineImageToCanvas image;
    [SerializeField] private Text messageText;
    [SerializeField] private Animator anim;
    public void ShowCutIn(string imageUrl, string mess)
    {
        image.SetImage(imageUrl);
        messageText.text = mess;
        anim.SetTrigger("isShow");
    }
}
