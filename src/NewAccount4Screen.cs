/*
 * Builds the free-item selection step for either bicycles or shirt avatars, chosen by
 * isChangeAvatar before Start runs. In bicycle mode, Start also sets up a hue slider that recolors
 * the bike on the CustomPlayer under parentModel; its background is a texture made from the colors
 * array. The store list is fetched from the API unless SetBicycleStoreList or SetAvatarStoreList
 * supplied it first. The list is then filtered by IsHide, sorted by id and shown in m_storeScroll.
 * The selected item's master config Id picks the asset that SetAvatar applies. Clicks, OnEnable
 * and setDefaultSkin all go back through that same path.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx.Async;
using System.Linq;

public class NewAccount4Screen : MonoBehaviour
{
    [SerializeField]
    private Transform parentModel;
    [SerializeField]
    private Color imageNomarl;
    [SerializeField]
    private Color imageHighlight;
    public bool isChangeAvatar = false;
    /// <summary>
    /// Seven hue stops with red at both ends, so the seven-pixel strip follows the slider's 0 to 1
    /// hue range used by HSVToRGB.
    /// </summary>
    Color[] colors = new Color[]{
		new Color(1,0,0), new Color(1,1,0), new Color(0,1,0),
		new Color(0,1,1), new Color(0,0,1), new Color(1,0,1), new Color(1,0,0)
	};
    float CurrentColor = 0;
    Image img_handle;
    [SerializeField]
    Slider slider_color;

    bool isColorChange = false;
    bool isMale;
    [SerializeField]
    private UIScrollBase m_storeScroll;

    [Inject]
    private readonly ConfigDataManager m_configDataManager;
    private UIStoreItemBase m_currentItemSelected;

    private Bicycle[] m_bicycleStores;
    private Avatar[] m_avatarStores;

    /// <summary>
    /// Because Start awaits the API, OnEnable can run before m_currentItemSelected is set, which is
    /// why OnEnable checks it for null.
    /// </summary>
    private async void Start()
    {
        m_storeScroll.OnClickOneScrollItem = OnItemClick;

        if (!isChangeAvatar)
        {
            slider_color.onValueChanged.AddListener(OnColorSliderValueChanged);
            img_handle = slider_color.handleRect.GetComponent<Image>();
            img_handle.color = Color.red;

            // The width equals colors.Length, so each color becomes one pixel, and the sprite rect
            // covers the whole strip.
            var tempTex = new Texture2D(colors.Length, 1);
            tempTex.SetPixels(colors);
            tempTex.Apply();
            slider_color.transform.Find("Background").GetComponent<Image>().sprite = Sprite.Create(
                tempTex,
                new Rect(Vector2.zero, new Vector2(colors.Length, 1)),
                Vector2.one * 0.5f);
            // Hides the fill so it does not cover the gradient background.
            slider_color.fillRect.GetComponent<Image>().enabled = false;

            //init bicycle selection ui
            if (m_bicycleStores == null)
            {
                var bicycleStores = await Networking.Api.Store.GetFreeBicycleStoreList();
                m_bicycleStores = bicycleStores;
            }

            // Pairs each store record with its master config by id, drops hidden configs and sorts
            // by id, so ListItems[0] is the visible item with the lowest id.
            m_storeScroll.Initialize(m_bicycleStores
                .Select(x => new StoreData<WELVOVEX.MasterStoreBicycle>(x, m_configDataManager.GetMasterBicycleStore(x.id), true))
                .Where(x => { var _config = x.config; return !_config.IsHide; })
                .OrderBy(x => x.id)
                .ToList<ItemDataBase>()
            );

        }
        else
        {
            //init avatar selection ui
            if (m_avatarStores == null)
            {
                var avatarStores = await Networking.Api.Store.GetFreeAvatarStoreList();
                m_avatarStores = avatarStores;
            }

            m_storeScroll.Initialize(m_avatarStores
                .Select(x => new StoreData<WELVOVEX.MasterStoreShirt>(x, m_configDataManager.GetMasterStoreShirt(x.id), true))
                .Where(x => { var _config = x.config; return !_config.IsHide; })
                .OrderBy(x => x.id)
                .ToList<ItemDataBase>()
            );

            // Needs at least one visible avatar, or indexing ListItems[0] fails.
            var _scrollAvatar = m_storeScroll.ListItems[0];
            _scrollAvatar.GetComponent<ShirtItemStore>().SetImageSize();
        }

        m_currentItemSelected = m_storeScroll.ListItems[0] as UIStoreItemBase;
        m_currentItemSelected.Select();
        SetAvatar(GetAvatarIndex());
    }

    public void SetGender(bool IsMale)
    {
        isMale = IsMale;
    }
    public void SetBicycleStoreList(Bicycle[] bicycleStores)
    {
        m_bicycleStores = bicycleStores;
    }
    public void SetAvatarStoreList(Avatar[] avatarStores)
    {
        m_avatarStores = avatarStores;
    }

    void OnColorSliderValueChanged(float _value)
    {
        // The slider value is used directly as hue at full saturation and value, e.g. 0.5 gives
        // cyan (0,1,1).
        Color m_color = Color.HSVToRGB(_value, 1, 1);
        img_handle.color = m_color;
        parentModel.gameObject.GetComponentInChildren<CustomPlayer>().ChangeBikeColor(m_color);
        CurrentColor = _value;
        isColorChange = true;
    }


    void OnEnable()
    {
        if (m_currentItemSelected != null)
        {
            SetAvatar(GetAvatarIndex());
        }
    }

    void SetAvatar(int index)
    {
        Debug.Log(string.Format("IsMale = {0}", isMale));
        var _avatar = parentModel.gameObject.GetComponentInChildren<CustomPlayer>();
        // Shirt mode passes only the body material and bike mode passes only the bike material,
        // with null in the other slot.
        if (isChangeAvatar)
        {
            var _bodyMat = AssetModels.Instance.GetCharacterAvatarAsset(index).BodyMaterial;
            _avatar.SetupPlayer(_bodyMat, null, true, !isMale);
        }
        else
        {
            var _bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(index).BikeMaterial;
            _avatar.SetupPlayer(null, _bikeMat, true, !isMale);
            // Choosing a bike clears the color flag, so GetBikeColor falls back until the slider
            // moves again.
            isColorChange = false;
        }
    }

    /// <summary>
    /// Moves the highlight back to the first item, then reapplies that item's materials for each
    /// flag that is true. With both flags false, it only changes the highlight.
    /// </summary>
    public void setDefaultSkin(bool skin = false, bool bike = false)
    {
        m_currentItemSelected?.UnSelect();
        m_currentItemSelected = m_storeScroll.ListItems[0] as UIStoreItemBase;
        var _avatar = parentModel.gameObject.GetComponentInChildren<CustomPlayer>();
        if (skin)
        {
            var _bodyMat = AssetModels.Instance.GetCharacterAvatarAsset(GetAvatarIndex()).BodyMaterial;
            _avatar.SetupPlayer(_bodyMat, null, true, !isMale);
        }
        if (bike)
        {
            var _bikeMat = AssetModels.Instance.GetCharacterAvatarAsset(GetAvatarIndex()).BikeMaterial;
            _avatar.SetupPlayer(null, _bikeMat, true, !isMale);
        }



        m_currentItemSelected?.Select();

    }

    int GetAvatarIndex()
    {
        // When nothing is selected yet, falls back to the first list item and stores it as the
        // selection.
        UIStoreItemBase _item = m_currentItemSelected ?? (m_currentItemSelected = m_storeScroll.ListItems[0] as UIStoreItemBase);
        // The item's runtime type decides which StoreData cast is used; anything that is not a
        // BicycleItemStore is read as a shirt.
        if (m_currentItemSelected is BicycleItemStore)
        {
            var _config = (_item.CurrentData as StoreData<WELVOVEX.MasterStoreBicycle>).config;
            return _config.Id;
        }
        else
        {
            var _config = (_item.CurrentData as StoreData<WELVOVEX.MasterStoreShirt>).config;
            return _config.Id;
        }
    }

    /// <summary>
    /// Returns the store record's id, whereas GetAvatarIndex returns the master config's Id.
    /// </summary>
    public int GetStoreId()
    {
        UIStoreItemBase _item = m_currentItemSelected ?? (m_currentItemSelected = m_storeScroll.ListItems[0] as UIStoreItemBase);
        if (m_currentItemSelected is BicycleItemStore)
        {
            return (_item.CurrentData as StoreData<WELVOVEX.MasterStoreBicycle>).id;
        }
        else
        {
            return (_item.CurrentData as StoreData<WELVOVEX.MasterStoreShirt>).id;
        }
    }

    public string GetBikeColor()
    {
        // Returns the literal "string" until the slider changes after the last bike choice; after
        // that it returns the hue value, e.g. 0.25.
        if (!isColorChange)
        {
            return "string";
        }
        return CurrentColor.ToString();
    }

    private void OnItemClick(UIScrollItemBase item)
    {
        m_currentItemSelected?.UnSelect();
        item.Select();
        m_currentItemSelected = item as UIStoreItemBase;
        SetAvatar(GetAvatarIndex());
        Debug.LogError("GetAvatarIndex: " + GetAvatarIndex());
    }
}
