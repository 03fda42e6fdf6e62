/*
 * A scroll list item showing an icon, an optional number label and a claimed marker; Select and
 * UnSelect swap its button sprite between the highlight and normal images.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollItem : UIScrollItemBase
{
    [SerializeField] private Image icon;

    public Texture TextureIcon => icon.mainTexture;

    [SerializeField] private Sprite imageNomarl;
    [SerializeField] private Sprite imageHighlight;

    [SerializeField] private Text txtName;

    /// <summary>
    /// The claimed marker is the icon's first child, so the icon needs at least one child before
    /// SetClaimed is called.
    /// </summary>
    private GameObject ClaimedObject => icon.transform.GetChild(0).gameObject;

    public void SetDataSprite(Sprite sp)
    {
        icon.sprite = sp;
    }
    public void SetDataMissionLogin(int index)
    {
        txtName.text = index.ToString();
    }
    public void SetDataSpriteColor(Color color)
    {
        icon.color = color;
    }

    public void SetClaimed(bool isClaimed)
    {
        ClaimedObject.SetActive(isClaimed);
    }

    public override void UnSelect()
    {
        btnClick.image.sprite = imageNomarl;
    }

    public override void Select()
    {
        btnClick.image.sprite = imageHighlight;
    }
}
