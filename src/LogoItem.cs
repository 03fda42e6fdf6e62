using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One team logo of a character picker: shows the logo of the character at its index and a frame
/// while it is the chosen one.
/// </summary>
public class LogoItem : MonoBehaviour
{
    public Button btnClick;
    [SerializeField] protected Image imgLogo;
    [SerializeField] private GameObject selectedFrame;

    public int index { get; private set; }

    protected CharacterAvatarAsset Asset => AssetModels.Instance.GetCharacterAvatarAsset(index);

    public virtual void SetData(int index)
    {
        this.index = index;
        imgLogo.sprite = Asset.Logo;
        UnSelect();
    }

    public virtual void Select()
    {
        selectedFrame.SetActive(true);
    }

    public virtual void UnSelect()
    {
        selectedFrame.SetActive(false);
    }
}
