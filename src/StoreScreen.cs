/*
 * Runs the in-game store screen. At start it downloads the bicycle, avatar, helmet and
 * special-item catalogues. Each category button then rebuilds its scroll list from those arrays,
 * joined with master config, filtered and sorted. Selecting a row previews it on the shared
 * CustomPlayer model and updates the bottom price and buy button. Buying, either through a
 * confirmation popup or a row's own buy button, calls the server and then refreshes the point
 * balance held in m_pointProperty, which rewrites every point label. Point packs instead open a
 * payment web view and wait until its URL reaches the success path. On disable or dispose,
 * selections are cleared and the model returns to the equipped garage items, while the two
 * repositories track "new" badge state.
 */
using System.Linq;
using System.Threading;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using WELVOVEX;
using Vuplex.WebView;
using System;
using static Networking.Api;

public class StoreScreen : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Filled by Zenject injection; OnEnable, OnDestroy and every row callback use these
    /// repositories, so they must be present before the screen is enabled.
    /// </summary>
    [Inject] private readonly ConfigDataManager m_configDataManager;
    [Inject] private readonly StoreNewStatusRepository m_storeNewStatusRepository;
    [Inject] private readonly GarageNewStatusRepository m_garageNewStatusRepository;
    /// <summary>
    /// Located with FindObjectOfType in Start. The visual helpers tolerate null, but Start
    /// dereferences its parent immediately, so a scene without a CustomPlayer fails there.
    /// </summary>
    private CustomPlayer m_customPlayer;
    // Scroll
    [SerializeField] private UIScrollBase m_frameBicycleScroll;
    /// <summary>
    /// Each scroll is re-initialized with a fresh list on every click of its category button, and
    /// its OnCreateOneItem callback runs again for each row.
    /// </summary>
    [SerializeField] private UIScrollBase m_avatarStoreScroll;
    [SerializeField] private UIScrollBase m_helmetStoreScroll;
    [SerializeField] private UIScrollBase m_specialItemStoreScroll;
    [SerializeField] private UIScrollBase m_pointItemStoreScroll;

    // Main
    [SerializeField] private Button m_framButton;
    /// <summary>
    /// Category buttons; their NewBadge child (looked up by name) shows whether the repository
    /// still holds unseen items for that category.
    /// </summary>
    [SerializeField] private Button m_shirtButton;
    [SerializeField] private Button m_helmetButton;
    [SerializeField] private Button m_itemButton;
    [SerializeField] private Button m_pointStoreButton;

    // Buy
    [SerializeField] private Button m_buyBicycleButton;
    /// <summary>
    /// Bottom buy buttons act on the current selection of their category and open a confirmation
    /// popup before calling the server.
    /// </summary>
    [SerializeField] private Button m_buyAvatarButton;
    [SerializeField] private Button m_buyHelmetButton;
    [SerializeField] private Button m_buyItemButton;
    [SerializeField] private Button m_buyPointButton;

    // PointText
    [SerializeField] private Text m_pointTextInMain;
    /// <summary>
    /// All six labels show the same text, written together by the m_pointProperty subscription in
    /// Start.
    /// </summary>
    [SerializeField] private Text m_pointTextInBicycle;
    [SerializeField] private Text m_pointTextInShirt;
    [SerializeField] private Text m_pointTextInHelmet;
    [SerializeField] private Text m_pointTextInSpecialItem;
    [SerializeField] private Text m_pointTextInPointStore;

    // Price
    [SerializeField] private Text m_priceTextBuyBicycle;
    /// <summary>
    /// Price of the currently selected row in each category, formatted with "N0" so 12345 shows
    /// with digit grouping.
    /// </summary>
    [SerializeField] private Text m_priceTextBuyAvatar;
    [SerializeField] private Text m_priceTextBuyHelmet;
    [SerializeField] private Text m_priceTextBuySpecialItem;
    [SerializeField] private Text m_priceTextBuyPointItem;

    // GameObject
    [SerializeField] private GameObject m_frame;
    /// <summary>
    /// Panels switched by the category buttons; m_notice is shown after a row-button purchase and
    /// hidden again in OnEnable.
    /// </summary>
    [SerializeField] private GameObject m_shirt;
    [SerializeField] private GameObject m_helmet;
    [SerializeField] private GameObject m_main;
    [SerializeField] private GameObject m_notice;

    /// <summary>
    /// Displayed point balance. It is seeded from RuntimeData in Start and set again after each
    /// GetUserInfo, and every change rewrites all point labels.
    /// </summary>
    private readonly ReactiveProperty<int> m_pointProperty = new ReactiveProperty<int>();
    public IReadOnlyReactiveProperty<int> PointProperty => m_pointProperty;

    /// <summary>
    /// Panel that the next category transition fades out; OnEnable and ShowMainStore reset it to
    /// m_main.
    /// </summary>
    private GameObject m_currentActivePanel;
    /// <summary>
    /// Current selection per category. The confirmation callbacks read the id from these, so a buy
    /// button must only be usable after a row has been selected or auto-selected as the equipped
    /// item. Unselect calls UnSelect on them but keeps the references.
    /// </summary>
    private BicycleItemStore m_currentBicycleItemSelected;
    private ShirtItemStore m_currentAvatarItemSelected;
    private HelmetItemStore m_currentHelmetItemSelected;
    private SpecialItemStore m_currentSpecialItemSelected;
    private PointStoreItem m_currentPointStoreItemSelected;

    /// <summary>
    /// Filled during Start. Bicycles, avatars and helmets have expired entries removed, while
    /// special items are kept as received. The category listeners read these arrays, which is why
    /// those listeners are added only after all downloads finish.
    /// </summary>
    private Bicycle[] m_bicycleStoreList;
    private Avatar[] m_avatarStoreList;
    private Helmet[] m_helmetStoreList;
    private SpecialItem[] m_specialItemStoreList;

    //payment
    [SerializeField]
    private CanvasWebViewPrefab paymentCanvasWebViewPrefab;
    /// <summary>
    /// Payment UI: the web view, its close button, the RawImage that displays it and a loading
    /// indicator shown while the first page loads.
    /// </summary>
    [SerializeField]
    private GameObject btnClosePaymentWebView;
    [SerializeField]
    private RawImage paymentCanvasWebView;
    [SerializeField]
    private GameObject paymentLoading;

    /// <summary>
    /// Cancels the success wait in OpenPaymentUrl. Each point purchase cancels the previous source
    /// before creating a new one, and ClosePayment cancels the current one.
    /// </summary>
    CancellationTokenSource cts;

    /// <summary>
    /// Order matters: the preview transform and its rotation are captured first, then the labels
    /// are subscribed and seeded, then all four catalogues are awaited, and only then are the
    /// button listeners wired. Clicks before the downloads complete therefore do nothing.
    /// </summary>
    private async void Start()
    {
        m_customPlayer = FindObjectOfType<CustomPlayer>();
        // The player's parent transform is the object that gets rotated in the preview; its
        // rotation here is restored in OnDisable.
        previewModel = m_customPlayer.transform.parent;
        playerInitialRotation = previewModel.rotation;

        // A ReactiveProperty pushes its current value to a new subscriber, so the labels are
        // written once at subscription and again when the real balance is assigned below.
        m_pointProperty.Subscribe(value =>
        {
            m_pointTextInMain.text = m_pointTextInBicycle.text = m_pointTextInShirt.text = m_pointTextInHelmet.text = m_pointTextInSpecialItem.text = m_pointTextInPointStore.text =
      "ポイント: " + value.ToString("N0");
        }, true);

        m_pointProperty.Value = RuntimeData.user.info.point;

        // The four requests run concurrently, and the await resumes only after every one has
        // completed.
        await UniTask.WhenAll(GetBicycleStoreList(), GetAvatarStoreList(), GetSpecialItemStoreList(), GetHelmetStoreList());

        m_buyBicycleButton.onClick.AddListener(BuyBicycle);
        m_buyAvatarButton.onClick.AddListener(BuyAvatar);
        m_buyHelmetButton.onClick.AddListener(BuyHelmet);
        m_buyItemButton.onClick.AddListener(BuySpecialItem);
        m_buyPointButton.onClick.AddListener(BuyPointtem);

        //Frame and bicycle
        m_frameBicycleScroll.OnClickOneScrollItem = OnClickBicycleItem;
        // One creation callback serves all five scrolls; OnCreatItem branches on the concrete row
        // type.
        m_frameBicycleScroll.OnCreateOneItem = OnCreatItem;
        // Fades from the current panel to the frame panel, then pairs each server bicycle with its
        // master config by id, keeps entries that are valid and not hidden, and orders by price
        // and then id. Prices 500 (id 3), 200 (id 7) and 500 (id 1) list as 7, 1, 3.
        m_framButton.onClick.AddListener(() =>
        {
            StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_frame, true, 0f, true));
            m_currentActivePanel = m_frame;
            m_frameBicycleScroll.Initialize(m_bicycleStoreList.Select(x => new StoreData<MasterStoreBicycle>(x, m_configDataManager.GetMasterBicycleStore(x.id))).Where(x => x.config.IsValid && !x.config.IsHide).OrderBy(x => x.price).ThenBy(x => x.id).ToList().ConvertAll(x => (ItemDataBase)x));
        });

        //Shirt and avatar
        m_avatarStoreScroll.OnClickOneScrollItem = OnClickAvartarItem;
        m_avatarStoreScroll.OnCreateOneItem = OnCreatItem;
        // Same pipeline as bicycles, using the shirt master config and the avatar catalogue.
        m_shirtButton.onClick.AddListener(() =>
        {
            StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_shirt, true, 0f, true));
            m_currentActivePanel = m_shirt;
            m_avatarStoreScroll.Initialize(m_avatarStoreList.Select(x => new StoreData<MasterStoreShirt>(x, m_configDataManager.GetMasterStoreShirt(x.id))).Where(x => x.config.IsValid && !x.config.IsHide).OrderBy(x => x.price).ThenBy(x => x.id).ToList().ConvertAll(x => (ItemDataBase)x));
        });

        //Helmet
        m_helmetStoreScroll.OnClickOneScrollItem = OnClickHelmetItem;
        m_helmetStoreScroll.OnCreateOneItem = OnCreatItem;
        // Helmets use the same filter as the other equipment categories but are ordered by id
        // only, not by price.
        m_helmetButton.onClick.AddListener(() =>
        {
            StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_helmet, true, 0f, true));
            m_currentActivePanel = m_helmet;
            m_helmetStoreScroll.Initialize(m_helmetStoreList.Select(x => new StoreData<MasterStoreHelmet>(x, m_configDataManager.GetMasterStoreHelmet(x.id))).Where(x => x.config.IsValid && !x.config.IsHide).OrderBy(x => x.id).ToList().ConvertAll(x => (ItemDataBase)x));
        });

        //Item
        m_specialItemStoreScroll.OnClickOneScrollItem = OnClickSpecialItem;
        m_specialItemStoreScroll.OnCreateOneItem = OnCreatItem;
        // Hides the bottom buy button until a row is clicked and fills the list without a panel
        // transition. Entries are kept when their master item is valid, with no hidden-flag check,
        // and ordered by id.
        m_itemButton.onClick.AddListener(() =>
        {
            m_buyItemButton.gameObject.SetActive(false);
            m_specialItemStoreScroll.Initialize(m_specialItemStoreList.Where(x => m_configDataManager.GetMasterItem(x.id).IsValid).Select(x => new StoreData<MasterItem>(x, m_configDataManager.GetMasterItem(x.id))).OrderBy(x => x.id).ToList().ConvertAll(x => (ItemDataBase)x));
        });

        //Point store
        m_pointItemStoreScroll.OnClickOneScrollItem = OnClickPointStoreItem;
        m_pointItemStoreScroll.OnCreateOneItem = OnCreatItem;
        // Point packs come from the master config container, not from a server download, and are
        // ordered by id. The bottom buy button stays hidden until a pack is selected.
        m_pointStoreButton.onClick.AddListener(() =>
        {
            m_buyPointButton.gameObject.SetActive(false);
            m_pointItemStoreScroll.Initialize(m_configDataManager.masterStorePointContainer.DataList.Select(x => new StoreData<MasterStorePoint>(x.Id, m_configDataManager.GetMasterStorePoint(x.Id), "")).OrderBy(x => x.id).ToList().ConvertAll(x => (ItemDataBase)x));
        });

        // The helmet buy button starts hidden; OnClickHelmetItem shows it for helmets that are not
        // owned.
        m_buyHelmetButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every time the screen is shown it returns to the main panel: all panels and the notice are
    /// hidden, the three category badges are refreshed from the repository, and the main panel
    /// fades in. Each button needs a direct child named NewBadge, because Find returns null
    /// otherwise.
    /// </summary>
    private void OnEnable()
    {
        HideAll();
        m_notice.gameObject.SetActive(false);
        m_framButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasBicycleNewStoreItem);
        m_shirtButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasAvatarNewStoreItem);
        m_helmetButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasHelmetNewStoreItem);
        StartCoroutine(FadeController.Instance.ScreenFadeIn(m_main, 0f, null, true));
        m_currentActivePanel = m_main;
    }

    /// <summary>
    /// Releases both injected repositories together with the screen object.
    /// </summary>
    private void OnDestroy()
    {
        m_storeNewStatusRepository.Dispose();
        m_garageNewStatusRepository.Dispose();
    }
    /// <summary>
    /// Clears selections and returns the preview to the equipped bicycle, avatar and helmet. The
    /// rotation captured in Start is restored last.
    /// </summary>
    private void OnDisable()
    {
        Unselect();
        RestoreBicycleVisual();
        RestoreAvatarVisual();
        RestoreHelmetVisual();
        previewModel.rotation = playerInitialRotation;
    }

    /// <summary>
    /// Hides only the four panels held as fields.
    /// </summary>
    private void HideAll()
    {
        m_main.SetActive(false);
        m_frame.SetActive(false);
        m_helmet.SetActive(false);
        m_shirt.SetActive(false);
    }

    /// <summary>
    /// Unlike the category buttons, this fades the main panel in without fading out the current
    /// panel.
    /// </summary>
    public void ShowMainStore()
    {
        StartCoroutine(FadeController.Instance.ScreenFadeIn(m_main, 0f, null, true));
        m_currentActivePanel = m_main;
    }

    /// <summary>
    /// Called by a scroll for each row it creates. For the three equipment types, the row matching
    /// the equipped id is selected and becomes current, its price is written to the bottom bar, and
    /// the bottom buy button is hidden. Any other row has its new flag cleared in the repository.
    /// Each row's own buy button is enabled when the price is at most the balance, so price 300
    /// with 300 points is enabled.
    /// </summary>
    private void OnCreatItem(UIScrollItemBase item)
    {
        if (item is BicycleItemStore bicycleItem)
        {
            StoreData<MasterStoreBicycle> bicycleData = (StoreData<MasterStoreBicycle>)bicycleItem.CurrentData;

            MasterStoreBicycle masterBicycleData = ((StoreData<MasterStoreBicycle>)bicycleItem.CurrentData).config;
            bool activeBicycle = (masterBicycleData.Id == RuntimeData.user.info.garage.useBicycleId);
            if (activeBicycle)
            {
                bicycleItem.Select();
                m_currentBicycleItemSelected = bicycleItem;

                m_priceTextBuyBicycle.text = bicycleData.price.ToString("N0");
                m_buyBicycleButton.interactable = bicycleData.price < RuntimeData.user.info.point;
                m_buyBicycleButton.GetComponentInChildren<Text>(true).color = bicycleData.price < RuntimeData.user.info.point ? Color.white : Color.gray;
                m_buyBicycleButton.gameObject.SetActive(false);
              
            }
            else
            {
                m_storeNewStatusRepository.Set(StoreItemType.Bicycle, masterBicycleData.Id, false);
            }

            bicycleItem.btnBuy.interactable = bicycleData.price <= RuntimeData.user.info.point;

            // The interactable guard plus disabling on the first press means repeated taps send
            // one request. After the await, every row's availability is re-checked, this row is
            // marked as owned, and the notice is shown.
            bicycleItem.btnBuy.onClick.AddListener(async () =>
            {
                if (!bicycleItem.btnBuy.interactable) return;

                bicycleItem.btnBuy.interactable = false;

                await BuyBicycle(masterBicycleData.Id);

                UpdateItemsStatus();
                bicycleItem.HaveInBag(true);

                m_notice.gameObject.SetActive(true);
            });

            // Runs once per created row, each time re-applying the equipped bicycle to the preview
            // and refreshing the frame badge after the new flag changes above.
            RestoreBicycleVisual();
        }
        else if (item is ShirtItemStore avatarItem)
        {
            // Avatar rows follow the same steps as bicycle rows, using the equipped avatar id and
            // the Avatar store type.
            StoreData<MasterStoreShirt> avatarData = (StoreData<MasterStoreShirt>)avatarItem.CurrentData;

            MasterStoreShirt masterAvatarData = ((StoreData<MasterStoreShirt>)avatarItem.CurrentData).config;
            bool activeAvatar = (masterAvatarData.Id == RuntimeData.user.info.garage.useAvatarId);
            if (activeAvatar)
            {
                avatarItem.Select();
                m_currentAvatarItemSelected = avatarItem;

                m_priceTextBuyAvatar.text = avatarData.price.ToString("N0");
                m_buyAvatarButton.interactable = avatarData.price < RuntimeData.user.info.point;
                m_buyAvatarButton.GetComponentInChildren<Text>(true).color = avatarData.price < RuntimeData.user.info.point ? Color.white : Color.gray;
                m_buyAvatarButton.gameObject.SetActive(false);

            }
            else
            {
                m_storeNewStatusRepository.Set(StoreItemType.Avatar, masterAvatarData.Id, false);
            }

            avatarItem.btnBuy.interactable = avatarData.price <= RuntimeData.user.info.point;

            avatarItem.btnBuy.onClick.AddListener(async () =>
            {
                if (!avatarItem.btnBuy.interactable) return;

                avatarItem.btnBuy.interactable = false;

                await BuyAvatar(masterAvatarData.Id);
                UpdateItemsStatus();
                avatarItem.HaveInBag(true);

                m_notice.gameObject.SetActive(true);
            });

            RestoreAvatarVisual();
        }
        else if (item is HelmetItemStore helmetItem)
        {
            // Helmet rows follow the same steps, using the equipped helmet id and the Helmet store
            // type.
            StoreData<MasterStoreHelmet> helmetData = (StoreData<MasterStoreHelmet>)helmetItem.CurrentData;

            MasterStoreHelmet masterHelmetData = ((StoreData<MasterStoreHelmet>)helmetItem.CurrentData).config;
            bool activeHelmet = (masterHelmetData.Id == RuntimeData.user.info.garage.useHelmetId);
            if (activeHelmet)
            {
                helmetItem.Select();
                m_currentHelmetItemSelected = helmetItem;

                m_priceTextBuyHelmet.text = helmetData.price.ToString("N0");
                m_buyHelmetButton.interactable = helmetData.price < RuntimeData.user.info.point;
                m_buyHelmetButton.GetComponentInChildren<Text>(true).color = helmetData.price < RuntimeData.user.info.point ? Color.white : Color.gray;
                m_buyHelmetButton.gameObject.SetActive(false);
                
            }
            else
            {
                m_storeNewStatusRepository.Set(StoreItemType.Helmet, masterHelmetData.Id, false);
            }

            helmetItem.btnBuy.interactable = helmetData.price <= RuntimeData.user.info.point;

            helmetItem.btnBuy.onClick.AddListener(async () =>
            {
                if (!helmetItem.btnBuy.interactable) return;

                helmetItem.btnBuy.interactable = false;

                await BuyHelmet(masterHelmetData.Id);

                UpdateItemsStatus();
                helmetItem.HaveInBag(true);

                m_notice.gameObject.SetActive(true);
            });

            RestoreHelmetVisual();
        }
        else if (item is SpecialItemStore specialItem)
        {
            specialItem.UnSelect();
        }
        else if (item is PointStoreItem pointItem)
        {
            pointItem.UnSelect();
        }

        bool hasNewStoreItem = m_storeNewStatusRepository.HasNewStoreItem;

        // The garage repository is re-checked after every row, once the store flags above have
        // been updated.
        m_garageNewStatusRepository.CheckStatus();
    }

    /// <summary>
    /// Visits every row of the three equipment scrolls and has each re-check itself against its
    /// price. Rows of another type are skipped by the pattern check. It runs after a row-button
    /// purchase, when a successful buy has already refreshed the balance.
    /// </summary>
    private void UpdateItemsStatus()
    {
        m_frameBicycleScroll.ListItems.ForEach((item) =>
        {
            if (item is BicycleItemStore bicycleItem == false) return;
            StoreData<MasterStoreBicycle> data = (StoreData<MasterStoreBicycle>)bicycleItem.CurrentData;
            bicycleItem.CheckAvailable(data.price);
        });

        m_avatarStoreScroll.ListItems.ForEach((item) =>
        {
            if (item is ShirtItemStore avatarItem == false) return;
            StoreData<MasterStoreShirt> data = (StoreData<MasterStoreShirt>)avatarItem.CurrentData;
            avatarItem.CheckAvailable(data.price);
        });

        m_helmetStoreScroll.ListItems.ForEach((item) =>
        {
            if (item is HelmetItemStore helmetItem == false) return;
            StoreData<MasterStoreHelmet> data = (StoreData<MasterStoreHelmet>)helmetItem.CurrentData;
            helmetItem.CheckAvailable(data.price);
        });
    }

    /// <summary>
    /// Moves the selection from the previous bicycle row to this one, previews its material, and
    /// sets up the bottom bar. The buy button is interactable when the price is at most the balance
    /// and visible only when the garage does not list the id. For example, a price of 1,000 with
    /// 800 points shows a disabled button. The row's new flag is cleared in the repository on its
    /// first click.
    /// </summary>
    private void OnClickBicycleItem(UIScrollItemBase item)
    {
        BicycleItemStore bicycleItem = item as BicycleItemStore;

        m_currentBicycleItemSelected?.UnSelect();

        bicycleItem.Select();
        m_currentBicycleItemSelected = bicycleItem;

        StoreData<MasterStoreBicycle> data = (StoreData<MasterStoreBicycle>)bicycleItem.CurrentData;
        MasterStoreBicycle masterBicycleData = data.config;


        ChangeBicycleVisual(masterBicycleData.Id);

        m_priceTextBuyBicycle.text = data.price.ToString("N0");
        m_buyBicycleButton.interactable = data.price <= RuntimeData.user.info.point;
        bool isHaveInBagbicycle = RuntimeData.user.info.garage.bicycleId.Contains(data.id);
        m_buyBicycleButton.gameObject.SetActive(!isHaveInBagbicycle);

        if (bicycleItem.IsNew)
        {
            bicycleItem.IsNew = false;
            m_storeNewStatusRepository.Set(StoreItemType.Bicycle, data.id, bicycleItem.IsNew);
        }
    }

    /// <summary>
    /// Same flow as OnClickBicycleItem, checking ownership against the garage avatar ids.
    /// </summary>
    private void OnClickAvartarItem(UIScrollItemBase item)
    {
        ShirtItemStore avatarItem = item as ShirtItemStore;

        m_currentAvatarItemSelected?.UnSelect();

        avatarItem.Select();
        m_currentAvatarItemSelected = avatarItem;

        StoreData<MasterStoreShirt> data = (StoreData<MasterStoreShirt>)avatarItem.CurrentData;
        MasterStoreShirt masterAvatarData = data.config;

        ChangeAvatarVisual(masterAvatarData.Id);

        m_priceTextBuyAvatar.text = data.price.ToString("N0");
        m_buyAvatarButton.interactable = data.price <= RuntimeData.user.info.point;
        bool isHaveInBag = RuntimeData.user.info.garage.avatarId.Contains(data.id);
        m_buyAvatarButton.gameObject.SetActive(!isHaveInBag);

        if (avatarItem.IsNew)
        {
            avatarItem.IsNew = false;
            m_storeNewStatusRepository.Set(StoreItemType.Avatar, data.id, avatarItem.IsNew);
        }
    }

    /// <summary>
    /// Same flow again, checking ownership against the garage helmet ids.
    /// </summary>
    private void OnClickHelmetItem(UIScrollItemBase item)
    {
        HelmetItemStore helmetItem = item as HelmetItemStore;

        m_currentHelmetItemSelected?.UnSelect();

        helmetItem.Select();
        m_currentHelmetItemSelected = helmetItem;

        StoreData<MasterStoreHelmet> data = (StoreData<MasterStoreHelmet>)helmetItem.CurrentData;
        MasterStoreHelmet masterHelmetData = data.config;

        ChangHelmetVisual(masterHelmetData.Id);

        m_priceTextBuyHelmet.text = data.price.ToString("N0");
        m_buyHelmetButton.interactable = data.price <= RuntimeData.user.info.point;
        bool isHaveInBag = RuntimeData.user.info.garage.helmetId.Contains(data.id);
        m_buyHelmetButton.gameObject.SetActive(!isHaveInBag);

        if (helmetItem.IsNew)
        {
            helmetItem.IsNew = false;
            m_storeNewStatusRepository.Set(StoreItemType.Helmet, data.id, helmetItem.IsNew);
        }

    }

    /// <summary>
    /// There is no ownership check for special items, so the bottom button is shown on the first
    /// selection and stays available while the price is at most the balance.
    /// </summary>
    private void OnClickSpecialItem(UIScrollItemBase item)
    {
        SpecialItemStore specialItem = item as SpecialItemStore;

        m_currentSpecialItemSelected?.UnSelect();

        specialItem.Select();
        m_currentSpecialItemSelected = specialItem;

        StoreData<MasterItem> data = (StoreData<MasterItem>)specialItem.CurrentData;
        m_priceTextBuySpecialItem.text = data.price.ToString("N0");
        if (!m_buyItemButton.gameObject.activeSelf)
            m_buyItemButton.gameObject.SetActive(true);
        m_buyItemButton.interactable = data.price <= RuntimeData.user.info.point;

    }

    /// <summary>
    /// The price comes from the pack's config with a currency suffix appended, and the button is
    /// interactable regardless of the point balance.
    /// </summary>
    private void OnClickPointStoreItem(UIScrollItemBase item)
    {
        PointStoreItem masterPointItem = item as PointStoreItem;

        m_currentPointStoreItemSelected?.UnSelect();

        masterPointItem.Select();
        m_currentPointStoreItemSelected = masterPointItem;

        StoreData<MasterStorePoint> data = (StoreData<MasterStorePoint>)masterPointItem.CurrentData;
        m_priceTextBuyPointItem.text =data.config.Price.ToString("N0") + "円";
        if (!m_buyPointButton.gameObject.activeSelf)
            m_buyPointButton.gameObject.SetActive(true);
        m_buyPointButton.interactable = true;
    }

    /// <summary>
    /// Preview Model
    /// </summary>
    private Quaternion playerInitialRotation;
    /// <summary>
    /// Transform rotated in the preview; OnDisable restores the rotation saved from it, while
    /// Dispose sets its local rotation to identity.
    /// </summary>
    private Transform previewModel;

    /// <summary>
    /// The id selects an asset from AssetModels, and the bike material is passed in the second
    /// argument. A missing asset gives a null material, and a missing player skips the call.
    /// </summary>
    private void ChangeBicycleVisual(int index)
    {
        var bicycleMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index)?.BikeMaterial;
        m_customPlayer?.SetupPlayer(null, bicycleMaterial);
    }

    /// <summary>
    /// Same lookup, passing the body material as the only argument.
    /// </summary>
    private void ChangeAvatarVisual(int index)
    {
        var avatarMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index)?.BodyMaterial;
        m_customPlayer?.SetupPlayer(avatarMaterial);
    }

    /// <summary>
    /// Returns early without a player; otherwise it looks up the helmet material for the id and
    /// applies it.
    /// </summary>
    private void ChangHelmetVisual(int index)
    {
        if (m_customPlayer == null) return;
        Material helmetMaterial = m_customPlayer.isModelMale() ? AssetModels.Instance.GetCharacterAvatarAsset(index)?.HelmetMaterial : AssetModels.Instance.GetCharacterAvatarAsset(index)?.HelmetMaterial;
        m_customPlayer.SetupPlayerWithHelmet(helmetMaterial);
    }

    /// <summary>
    /// After the user-info request, the balance is read from RuntimeData into m_pointProperty,
    /// which updates every label.
    /// </summary>
    private async UniTask GetUserInfo() 
    {
        await User.GetUserInfo();
        m_pointProperty.Value = RuntimeData.user.info.point;
    }

    /// <summary>
    /// Fetches a single bicycle or avatar by id and only logs its price.
    /// </summary>
    private async UniTask GetBicycleInfo(int id)
    {
        var info = await Customize.GetBicycleFromId(id);
        Debug.Log($"GetBicycleInfo {id}: {info.price}");
    }

    private async UniTask GetAvatarInfo(int id)
    {
        var info = await Customize.GetAvatarFromId(id);
        Debug.Log($"GetAvatarInfo {id}: {info.price}");
    }

    /// <summary>
    /// Stores the catalogue with expired entries removed; the avatar and helmet loaders below do
    /// the same.
    /// </summary>
    private async UniTask GetBicycleStoreList()
    {
        Bicycle[] data = await Store.GetBicycleStoreList();

        m_bicycleStoreList = data;
        m_bicycleStoreList = m_bicycleStoreList.Where(x => x.IsExpired == false).ToArray();
    }

    private async UniTask GetAvatarStoreList()
    {
        Avatar[] data = await Store.GetAvatarStoreList();

        m_avatarStoreList = data;
        m_avatarStoreList = m_avatarStoreList.Where(x => x.IsExpired == false).ToArray();
    }

    private async UniTask GetHelmetStoreList()
    {
        Helmet[] data = await Store.GetHelmetStoreList();

        m_helmetStoreList = data;
        m_helmetStoreList = m_helmetStoreList.Where(x => x.IsExpired == false).ToArray();
    }

    /// <summary>
    /// Special items are stored as received, with no expiry filter.
    /// </summary>
    private async UniTask GetSpecialItemStoreList()
    {
        SpecialItem[] data = await Store.GetSpecialItemStoreList();

        m_specialItemStoreList = data;
    }

    #region Other
    // Button Buy Bicycle
    private void BuyBicycle()
    {
        // Opens a yes/no confirmation; on yes, buys the id of the current bicycle selection
        // without awaiting, via Forget.
        UIPopupYesNo.Open(
            message: "この商品を購入することを確定しますか？",
            action: () =>
            {
                Debug.Log("Confirm Buy");
                BuyBicycle(((StoreData<MasterStoreBicycle>)m_currentBicycleItemSelected.CurrentData).id).Forget();
            }
        ).SetTitle("商品の購入確認");
    }

    // Button Buy Avatar
    private void BuyAvatar()
    {
        // Same confirmation flow for the current avatar selection.
        UIPopupYesNo.Open(
            message: "この商品を購入することを確定しますか？",
            action: () =>
            {
                Debug.Log("Confirm Buy");
                BuyAvatar(((StoreData<MasterStoreShirt>)m_currentAvatarItemSelected.CurrentData).id).Forget();
            }
        ).SetTitle("商品の購入確認");
    }

    // Button Buy Helmet
    private void BuyHelmet()
    {
        // Same confirmation flow for the current helmet selection.
        UIPopupYesNo.Open(
                message: "この商品を購入することを確定しますか？",
                action: () =>
                {
                    Debug.Log("Confirm Buy");
                    BuyHelmet(((StoreData<MasterStoreHelmet>)m_currentHelmetItemSelected.CurrentData).id).Forget();
                }
            ).SetTitle("商品の購入確認");
    }

    // Button Buy Special Item
    private void BuySpecialItem()
    {
        // Same confirmation flow for the current special-item selection.
        UIPopupYesNo.Open(
                message: "この商品を購入することを確定しますか？",
                action: () =>
                {
                    Debug.Log("Confirm Buy");
                    BuySpecialItem(((StoreData<MasterItem>)m_currentSpecialItemSelected.CurrentData).id).Forget();
                }
            ).SetTitle("商品の購入確認");
    }
    /// <summary>
    /// Same confirmation flow for the current point pack; confirming leads to the payment web view
    /// rather than a point deduction.
    /// </summary>
    private void BuyPointtem()
    {
        UIPopupYesNo.Open(
                message: "この商品を購入することを確定しますか？",
                action: () =>
                {
                    Debug.Log("Confirm Buy");
                    BuyPointItem(((StoreData<MasterStorePoint>)m_currentPointStoreItemSelected.CurrentData).id).Forget();
                }
            ).SetTitle("商品の購入確認");
    }

    /// <summary>
    /// Item1 of the result is the success flag. On success the bottom buy button is hidden, the id
    /// is flagged as new in the garage repository so the garage can badge it, and the balance is
    /// refreshed. On failure the method only logs.
    /// </summary>
    private async UniTask BuyBicycle(int id)
    {
        var result = await Customize.BuyBicycle(new PutBuyBicycleRequest.PutObject() { Id = id });

        if (result.Item1)
        {
            Debug.Log("Buy Bicycle Successfully");
            m_buyBicycleButton.gameObject.SetActive(false);
            m_garageNewStatusRepository.Set(StoreItemType.Bicycle, id, true);
            bool hasNewGarageItem = m_garageNewStatusRepository.HasNewGarageItem;
            await GetUserInfo();
        }
        else
        {
            Debug.Log("Buy Bicycle Failed");
        }
    }

    /// <summary>
    /// Same sequence for avatars, using the Avatar store type.
    /// </summary>
    private async UniTask BuyAvatar(int id)
    {
        var result = await Customize.BuyAvatar(new PutBuyAvatarRequest.PutObject() { Id = id });

        if (result.Item1)
        {
            Debug.Log("Buy Avatar Successfully");
            m_buyAvatarButton.gameObject.SetActive(false);
            m_garageNewStatusRepository.Set(StoreItemType.Avatar, id, true);
            bool hasNewGarageItem = m_garageNewStatusRepository.HasNewGarageItem;
            await GetUserInfo();
        }
        else
        {
            Debug.Log("Buy Avatar Failed");
        }
    }

    /// <summary>
    /// Same sequence for helmets, using the Helmet store type.
    /// </summary>
    private async UniTask BuyHelmet(int id)
    {
        var result = await Customize.BuyHelmet(new PutBuyHelmetRequest.PutObject() { Id = id });

        if (result.Item1)
        {
            Debug.Log("Buy Helmet Successfully");
            m_buyHelmetButton.gameObject.SetActive(false);
            m_garageNewStatusRepository.Set(StoreItemType.Helmet, id, true);
            bool hasNewGarageItem = m_garageNewStatusRepository.HasNewGarageItem;
            await GetUserInfo();
        }
        else
        {
            Debug.Log("Buy Helmet Failed");
        }
    }

    /// <summary>
    /// Buys exactly one unit. After the balance refresh it updates the quantity shown on the
    /// current selection rather than on a row looked up by id.
    /// </summary>
    private async UniTask BuySpecialItem(int id)
    {
        var result = await Customize.BuySpecialItem(new PutBuySpecialItemRequest.PutObject() { Id = id, quantity = 1 });

        if (result.Item1)
        {
            Debug.Log("Buy special item successfully");
            await GetUserInfo();
            m_currentSpecialItemSelected.UpdateQuantity();
        }
        else
        {
            Debug.Log("Buy item Failed");
        }
    }

    /// <summary>
    /// The server returns a transaction code. Any pending payment wait is cancelled, then the
    /// payment page is opened with the access token and code as query parameters, without awaiting.
    /// </summary>
    private async UniTask BuyPointItem(int id)
    {
        var (isSuccess, code) = await Store.BuyPoint(new PostBuyPointRequest.PostObject() { Id = id });

        if (isSuccess)
        {
            Debug.Log("Code: " + code);
            if(cts != null)
            {
                cts.Cancel();
            }
            cts = new CancellationTokenSource();
            OpenPaymentUrl(Config.Domain + "api/transaction/payment?access_token=" + RuntimeData.user.AccessToken + "&code=" + code, cts.Token).Forget();
        }
        else
        {
            Debug.Log("Buy point Failed");
        }
    }

    /// <summary>
    /// True once the web view's current URL contains the success path under Config.Domain;
    /// OpenPaymentUrl polls it on every Update.
    /// </summary>
    bool IsPaymentSuccess
    {
        get => paymentCanvasWebViewPrefab.WebView.Url.Contains(Config.Domain + "api/transaction/success");
    }
    /// <summary>
    /// Vuplex Plugin is requied to open url
    /// Try to call this function to buy point.
    /// </summary>
    protected virtual async UniTask OpenPaymentUrl(string url, CancellationToken cancellationToken)
    {
        // Sequence: show the loading indicator, wait for the web view, subscribe to page messages,
        // load the URL, and wait for that page to finish. Then show the view and close button,
        // hide the loading indicator, and poll until the success URL appears. If the token is
        // cancelled first, the wait throws and the refresh, popup and close are skipped. On
        // success the popup shows the points of the currently selected pack.
        paymentLoading.SetActive(true);
        await paymentCanvasWebViewPrefab.WaitUntilInitialized();

        paymentCanvasWebViewPrefab.WebView.MessageEmitted += (sender, eventArgs) =>
        {
            OnPaymentMessage(eventArgs.Value);
        };

        paymentCanvasWebViewPrefab.WebView.LoadUrl(url);
        await paymentCanvasWebViewPrefab.WebView.WaitForNextPageLoadToFinish();

        btnClosePaymentWebView.SetActive(true);
        paymentCanvasWebView.enabled = true;
        paymentLoading.SetActive(false);

        await UniTask.WaitUntil(() => IsPaymentSuccess, PlayerLoopTiming.Update, cancellationToken);
        await GetUserInfo();

        UIPopupManager.CreatePopup<UIPopupBase>($"決済に成功しました。\n[{((StoreData<MasterStorePoint>)m_currentPointStoreItemSelected.CurrentData).config.Point}]ポイントを購入しました。").SetTitle("ストア");
        ClosePayment();

    }

    /// <summary>
    /// Shape of the JSON that the payment page posts. Its fields are public so JsonUtility can fill
    /// them.
    /// </summary>
    public class PaymentMessage
    {
        public string type;
        public string message;
    }

    /// <summary>
    /// Only messages whose type is "error" reach the user, as a store popup with the page's text;
    /// every message is logged.
    /// </summary>
    void OnPaymentMessage(string message)
    {
        Debug.Log("OnPaymentMessage: " + message);
        PaymentMessage msg = JsonUtility.FromJson<PaymentMessage>(message);
        if (msg.type == "error")
        {
            UIPopupManager.CreatePopup<UIPopupBase>(msg.message).SetTitle("ストア");
        }
    }

    /// <summary>
    /// Hides the web view and its close button and cancels the current token, which ends a pending
    /// success wait in OpenPaymentUrl.
    /// </summary>
    public void ClosePayment()
    {
        btnClosePaymentWebView.SetActive(false);
        paymentCanvasWebView.enabled = false;
        cts.Cancel();
    }


    #endregion

    #region IDispose
    /// <summary>
    /// Resets the preview's local rotation, re-applies the three equipped items, re-checks the
    /// garage repository, and clears selections.
    /// </summary>
    public void Dispose()
    {
        m_customPlayer.transform.parent.localRotation = Quaternion.identity;
        ChangeBicycleVisual(RuntimeData.user.info.garage.useBicycleId);
        ChangeAvatarVisual(RuntimeData.user.info.garage.useAvatarId);
        ChangHelmetVisual(RuntimeData.user.info.garage.useHelmetId);
        bool hasNewStoreItem = m_storeNewStatusRepository.HasNewStoreItem;
        m_garageNewStatusRepository.CheckStatus();
        Unselect();
    }
    #endregion

    #region Visual
    /// <summary>
    /// Re-applies the equipped bicycle. It then lets the repository reset bicycle flags against the
    /// ids in RuntimeData.bicycleStores and refreshes the frame badge from the result.
    /// </summary>
    public void RestoreBicycleVisual()
    {
        ChangeBicycleVisual(RuntimeData.user.info.garage.useBicycleId);
        m_storeNewStatusRepository.ResetIfNeeded(StoreItemType.Bicycle, RuntimeData.bicycleStores.Select(x => x.id));
        m_framButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasBicycleNewStoreItem);
    }

    /// <summary>
    /// Same as RestoreBicycleVisual, for the avatar, RuntimeData.avatarStores and the shirt badge.
    /// </summary>
    public void RestoreAvatarVisual()
    {
        ChangeAvatarVisual(RuntimeData.user.info.garage.useAvatarId);

        m_storeNewStatusRepository.ResetIfNeeded(StoreItemType.Avatar, RuntimeData.avatarStores.Select(x => x.id));

        m_shirtButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasAvatarNewStoreItem);
    }

    /// <summary>
    /// Same as RestoreBicycleVisual, for the helmet, RuntimeData.helmetStores and the helmet badge.
    /// </summary>
    public void RestoreHelmetVisual()
    {
        ChangHelmetVisual(RuntimeData.user.info.garage.useHelmetId);
        m_storeNewStatusRepository.ResetIfNeeded(StoreItemType.Helmet, RuntimeData.helmetStores.Select(x => x.id));
        m_helmetButton.transform.Find("NewBadge").gameObject.SetActive(m_storeNewStatusRepository.HasHelmetNewStoreItem);
    }

    /// <summary>
    /// Calls UnSelect on each current selection that is not null, keeping the references, then
    /// restores the helmet, bicycle and avatar previews and badges in that order.
    /// </summary>
    public void Unselect()
    {
        m_currentBicycleItemSelected?.UnSelect();
        m_currentAvatarItemSelected?.UnSelect();
        m_currentSpecialItemSelected?.UnSelect();
        m_currentPointStoreItemSelected?.UnSelect();
        m_currentHelmetItemSelected?.UnSelect();
        bool hasNewStoreItem = m_storeNewStatusRepository.HasNewStoreItem;
        Debug.Log("cr " + RuntimeData.user.info.garage.useBicycleId.ToString());
        RestoreHelmetVisual();
        RestoreBicycleVisual();
        RestoreAvatarVisual();
    }
    #endregion
}
