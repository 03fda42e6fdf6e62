/*
 * Sets up a player's map marker: the highlight shows only for the local player, and the logo comes
 * from a sprite or from an index into AssetModels' user icon list.
 */
using UnityEngine;
using UnityEngine.UI;

public class PosPlayerOnMapComponent : MonoBehaviour
{
    [SerializeField] private GameObject localPlayerHighlight;

    [SerializeField]
    private Image logo;

    [SerializeField] private Sprite glowSprite;

    private void Start()
    {
    }

    public void SetData(bool isMe ,Sprite logo, Color color)
    {
        if (localPlayerHighlight)
        {
            localPlayerHighlight.SetActive(false);
            if (isMe)
            {
                localPlayerHighlight.SetActive(true);
            }
        }

        // A null sprite keeps the current logo; the parameter shadows the field, hence this.logo.
        if(logo)
        {
            this.logo.sprite = logo;
        }
    }

    /// <summary>
    /// An index outside the icon list throws.
    /// </summary>
    public void UpdateAvatar(int indexAvatar)
    {
        var _logo = AssetModels.Instance.UserIconList[indexAvatar];
        this.logo.sprite = _logo;
    }

    public void UpdateAvatar(Sprite sprite)
    {
        this.logo.sprite = sprite;
    }

    public void UpdateAnimator(bool enable)
    {
    }
}
