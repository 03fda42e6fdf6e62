/*
 * Lets the player type a nickname and choose an avatar, either from a scrolling grid of built-in
 * icons or from an image taken through ImagePicker. Start wires the grid callbacks, fills the grid
 * from AssetModels.Instance.UserIconList and previews the icon at index 0. Choosing a grid icon
 * clears the picker's file path, so IsUploadAvatar turns false again. Callers read the result
 * through GetNickName, GetIcon and GetIconUrl.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Zenject;
using UniRx.Async;
using UnityEngine.Networking;
using UnityEngine.Events;

public class NewAccount3Screen : MonoBehaviour
{
    [SerializeField]
    private InputField inputNickname;
    [SerializeField]
    private Image imgLogo;
    [SerializeField]
    private Button browseImage;
    [SerializeField]
    private ImagePicker imgPicker;

    [SerializeField]
    private UIScrollGrid scrollIcon;

    private UIScrollItem selectedIcon;

    private int currentIndexSelect = -1;

    public bool IsUploadAvatar
    {
        get
        {
            return !string.IsNullOrEmpty(imgPicker.filePathNotSave);
        }
    }

    private string filePath;

    [Inject]
    private readonly RemoteResourceResolver remoteResourceResolver;
    private void Start()
    {    
        // Replaces any serialized picker with the one on this GameObject, then shares the logo
        // Image with it.
        imgPicker = GetComponent<ImagePicker>();
        imgPicker.imgLogo = imgLogo;
        currentIndexSelect = 0;
        scrollIcon.OnClickOneItem = OnClickItem;
        scrollIcon.OnCreateOneItem = CreateOneItem;
        scrollIcon.Initialize(AssetModels.Instance.UserIconList.Select(x => new ItemDataIcon(x)).ToList<ItemDataBase>());
        // Index 0 is shown at start, so UserIconList must not be empty here.
        SetDataSprite(AssetModels.Instance.UserIconList[currentIndexSelect]);
        if (browseImage)
        {
            browseImage.onClick.AddListener(() =>
            {
                imgPicker.CallImagePicker(false, path =>
                {
                    remoteResourceResolver.LoadAvatarPreviewImage(path);
                });

            });
        }
    }

    private void CreateOneItem(UIScrollItemBase item)
    {
        ItemDataIcon dataIcon = (ItemDataIcon)item.CurrentData;
        UIScrollItem _item = (UIScrollItem)item;
        if (_item)
        {
            _item.SetDataSprite(dataIcon.sprite);
        }

        Debug.Log(string.Format("Create One Item {0}", item));
    }

    void OnClickItem(int index)
    {
        Debug.Log(string.Format("Click Item {0}", index));
        if (selectedIcon != null)
        {
            selectedIcon.UnSelect();
        }
        // The grid index is also used as the index into UserIconList. This only works because the
        // grid was built from that list in the same order.
        selectedIcon = (UIScrollItem)scrollIcon.ListItems[index];
        selectedIcon.Select();
        currentIndexSelect = index;
        SetDataSprite(AssetModels.Instance.UserIconList[currentIndexSelect]);
        remoteResourceResolver.LoadAvatarPreviewImage(AssetModels.Instance.UserIconList[currentIndexSelect]);
        // Clears both the picker's path and the saved pref, so a built-in icon wins over any image
        // picked earlier.
        imgPicker.filePathNotSave = string.Empty;
        PlayerPrefs.SetString("AvaIconPath", "");
    }

    public void SetDataSprite(Sprite sp)
    {
        imgLogo.sprite = sp;
    }

    public string GetNickName()
    {
        return inputNickname.text;
    }

    public int GetIcon()
    {
        return currentIndexSelect;
    }

    public string GetIconUrl()
    {
        // Reading the URL also applies the pending preview, so each call has that side effect.
        remoteResourceResolver.ApplyPreviewImage();
        return imgPicker.filePathNotSave;
    }

    public bool CheckField()
    {
        // Only an exactly empty nickname fails; text made of spaces passes.
        if (inputNickname.text == "")
            return false;
        else
        {
            return true;
        }
    }
}
