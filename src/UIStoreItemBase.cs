/*
 * Base for store rows. It shows a thumbnail sprite from the loader that subclasses create,
 * switches select visuals, toggles buy and bought markers, and enables buying from the point
 * balance. Select and UnSelect treat registered shirts and bicycles differently from everything
 * else. Registered items only switch the m_select highlight, while the rest swap the click button
 * for a "used" marker. Subclasses call CheckAvailable, which they override to add HaveInBag.
 */
using WELVOVEX;
using UnityEngine;
using UnityEngine.UI;

public class UIStoreItemBase : UIScrollItemBase
{
    [SerializeField] protected Image m_thumb;
    [SerializeField] protected Image m_select;
    [SerializeField] protected GameObject m_newBadge;
    [SerializeField] public bool isStore;
    [SerializeField] public Button btnBuy;

    [SerializeField] public Text price;

    [SerializeField] private GameObject used;

    [SerializeField] public GameObject bought;


    /// <summary>
    /// This mirrors the badge's own active state, so m_newBadge must be assigned.
    /// </summary>
    public bool IsNew
    {
        get { return m_newBadge.activeSelf; }
        set { m_newBadge.SetActive(value); }
    }

    protected AssetImageLoaderBase m_imageLoader = null;


    /// <summary>
    /// Subclasses set this as the loader callback. It reads m_imageLoader, which holds the loader
    /// created by the latest SetData.
    /// </summary>
    protected void OnComplete()
    {
        OnSetAsset(m_imageLoader.asset);
    }

    protected void OnSetAsset(Object originAsset)
    {
        // check prefab is sprite
        if (originAsset == null)
            return;

        // Assets that are not sprites are ignored. preserveAspect keeps the sprite's proportions
        // inside the thumbnail.
        if (originAsset is Sprite && m_thumb != null)
        {
            m_thumb.sprite = originAsset as Sprite;
            m_thumb.preserveAspect = true;
        }


    }

    public override void UnSelect() // unchoose
    {
        base.UnSelect();

        // Only shirt and bicycle data carry isRegister. Helmets, items and points always count as
        // unregistered.
        bool isRegister = false;
        if (CurrentData as StoreData<MasterStoreShirt> != null)
        {
            isRegister = (CurrentData as StoreData<MasterStoreShirt>).isRegister;
        }
        if (CurrentData as StoreData<MasterStoreBicycle> != null)
        {
            isRegister = (CurrentData as StoreData<MasterStoreBicycle>).isRegister;
        }

        // A registered item turns off only its highlight, leaving the click button and the used
        // marker as they are.
        if (isRegister)
        {
            if (m_select)
            {
                m_select.enabled = false;
            }
        }
        else
        {

            // Unselecting restores the click button and hides used, which is the reverse of
            // Select.
            if (btnClick)
            {
                btnClick.gameObject.SetActive(true);
            }

            if (used)
            {
                used.SetActive(false);
            }
        }
    }

    public override void Select()
    {
        base.Select();

        bool isRegister = false;
        if (CurrentData as StoreData<MasterStoreShirt> != null)
        {
            isRegister = (CurrentData as StoreData<MasterStoreShirt>).isRegister;
        }
        if (CurrentData as StoreData<MasterStoreBicycle> != null)
        {
            isRegister = (CurrentData as StoreData<MasterStoreBicycle>).isRegister;
        }

        // Selecting a registered item turns on its highlight. Any other item hides its click
        // button and shows used.
        if (isRegister)
        {
            if (m_select)
            {
                m_select.enabled = true;
            }
        }
        else
        {
            if (btnClick)
            {
                btnClick.gameObject.SetActive(false);
            }
            if (used)
            {
                used.SetActive(true);
            }
        }
    }

    /// <summary>
    /// This has effect only on store rows, where bought and btnBuy must both be assigned.
    /// </summary>
    public void HaveInBag(bool st)
    {
        if (isStore)
        {
            bought.SetActive(st);
            btnBuy.gameObject.SetActive(!st);
        }
    }

    /// <summary>
    /// An item is affordable when its price is at or below the points. With 500 points, a price of
    /// 500 enables the button and 501 disables it. btnBuy must not be null.
    /// </summary>
    public virtual void CheckAvailable(int price)
    {
        if (price <= RuntimeData.user.info.point)
        {
            btnBuy.interactable = true;
        }
        else
        {
            btnBuy.interactable = false;
        }
    }

    public virtual void Lock()
    {

    }

    public virtual void Unlock()
    {

    }
   
}
