/*
 * Runs a garage menu where the local player picks an owned bicycle, avatar and helmet, previews
 * each pick on the player models and sends the picks to the server. Start finds the models and
 * wires every button. Each category button fades to its panel and fills a scroll list by joining
 * the user's owned ids with the store lists fetched in OnEnable and with master config entries.
 * Clicking a list item selects it, repaints the models with materials from AssetModels and calls
 * UpdateChanges, which sends the selections and then refreshes user info. New-item badges come
 * from GarageNewStatusRepository, and while share-ride ready is on, JoinSRUpdateBtnState locks
 * navigation until OnDisable resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVOVEX;
using static Networking.Api;
using RBLib;
using UniRx.Async;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public class GarageScreen : MonoBehaviour
{
    /// <summary>
    /// Injected source of master config entries; owned ids whose master entry is not IsValid are
    /// left out of every category list.
    /// </summary>
    [Inject]
    private readonly ConfigDataManager m_configDataManager;

    /// <summary>
    /// Injected store of per-item new flags behind the NewBadge objects; this component disposes it
    /// in OnDestroy.
    /// </summary>
    [Inject]
    private readonly GarageNewStatusRepository m_garageNewStatusRepository;

    [SerializeField]
    private UIScrollBase m_frameBicycleScroll;

    [SerializeField]
    private UIScrollBase m_avatarStoreScroll;

    [SerializeField]
    private UIScrollBase m_helmetStoreScroll;

    /// <summary>
    /// Unlike the other three scrolls, the special item scroll gets no click or create callback in
    /// Start, so its items only display.
    /// </summary>
    [SerializeField]
    private UIScrollBase m_specialItemStoreScroll;

    /// <summary>
    /// Category buttons; the bicycle, avatar and helmet buttons each carry a child named NewBadge
    /// whose visibility follows the repository.
    /// </summary>
    [SerializeField]
    private Button m_framButton;

    [SerializeField]
    private Button m_shirtButton;

    [SerializeField]
    private Button m_helmetButton;

    [SerializeField]
    private Button m_itemButton;

    /// <summary>
    /// Back buttons for the bicycle, avatar and helmet panels run the matching CheckNewStatus
    /// method, which refreshes the badge and fades back to m_main.
    /// </summary>
    [SerializeField]
    private Button m_framButtonBack;

    [SerializeField]
    private Button m_shirtButtonBack;

    [SerializeField]
    private Button m_helmetButtonBack;

    [SerializeField]
    private Button m_itemButtonBack;

    [SerializeField]
    private Button m_backButton;

    [SerializeField]
    private GameObject m_frame;

    [SerializeField]
    private GameObject m_shirt;

    [SerializeField]
    private GameObject m_helmet;

    [SerializeField]
    private GameObject m_main;

    /// <summary>
    /// Panel that every ScreenTransit fades out from, so it has to be reassigned after each
    /// transition; OnEnable and each return to the main panel set it to m_main.
    /// </summary>
    private GameObject m_currentActivePanel;

    /// <summary>
    /// Model edited by the visual changes: in HomeScene it is the first CustomPlayer found,
    /// elsewhere the model of the local BikePlayer.
    /// </summary>
    public CustomPlayer customPlayer;

    /// <summary>
    /// Only looked up outside HomeScene, so it can be null; every use goes through a null check.
    /// </summary>
    public CustomPlayer showRoomCustomPlayer;

    [SerializeField]
    private GameObject modelShowRoom;

    /// <summary>
    /// -1 means no frame color was chosen; the bicycle request then sends a fixed literal instead
    /// of the number, and the value goes back to -1 after each send.
    /// </summary>
    public float currentBikeColor = -1f;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private ColorFade CF;

    /// <summary>
    /// Highlighted item per category; null means "fall back to the in-use id from user info", and
    /// OnDisable clears all three so each opening starts from the server's choice.
    /// </summary>
    private BicycleItemStore m_currentBicycleItemSelected;

    private ShirtItemStore m_currentAvatarItemSelected;

    private HelmetItemStore m_currentHelmetItemSelected;

    /// <summary>
    /// Filled by the fetches started in OnEnable; until a fetch completes the array stays null, the
    /// lookups return null, and the matching list query drops every owned id.
    /// </summary>
    private Bicycle[] m_bicycleStoreList;

    private Avatar[] m_avatarStoreList;

    private Helmet[] m_helmetStoreList;

    private SpecialItem[] m_specialItemStoreList;

    /// <summary>
    /// Buttons shown only while share-ride ready is on; Start makes each one open the share-ride
    /// popup.
    /// </summary>
    [SerializeField]
    private List<Button> btnsDisables;

    /// <summary>
    /// Set by JoinSRUpdateBtnState; while true, clicks on bicycle, avatar and helmet items only
    /// open the popup.
    /// </summary>
    private bool isJoinSRReady;

    private void Start()
    {
        // The scene name decides where the models come from; in HomeScene no show-room model is
        // looked up.
        if (SceneManager.GetActiveScene().name == "HomeScene")
        {
            customPlayer = FindObjectOfType<CustomPlayer>();
        }
        else
        {
            showRoomCustomPlayer = modelShowRoom.GetComponentInChildren<CustomPlayer>();
            // Takes the first BikePlayer marked IsLocal; if none is found, customPlayer keeps its
            // serialized value.
            BikePlayer[] array = FindObjectsOfType<BikePlayer>();
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].IsLocal)
                {
                    customPlayer = array[i].GetComponent<ModelPlayerComponent>().customPlayer;
                    break;
                }
            }
        }
        m_framButtonBack.onClick.AddListener(delegate
        {
            CheckNewStatusBicycle();
        });
        m_shirtButtonBack.onClick.AddListener(delegate
        {
            CheckNewStatusAvatar();
        });
        m_helmetButtonBack.onClick.AddListener(delegate
        {
            CheckNewStatusHelmet();
        });
        m_backButton.onClick.AddListener(delegate
        {
            _ = m_garageNewStatusRepository.HasNewGarageItem;
            Debug.LogError("m_backButton");
        });
        // The create callback is shared by the bicycle, avatar and helmet scrolls; OnCreatItem
        // branches on the concrete item type.
        m_frameBicycleScroll.OnClickOneScrollItem = OnClickBicycleItem;
        m_frameBicycleScroll.OnCreateOneItem = OnCreatItem;
        m_avatarStoreScroll.OnClickOneScrollItem = OnClickAvartarItem;
        m_avatarStoreScroll.OnCreateOneItem = OnCreatItem;
        m_framButton.onClick.AddListener(delegate
        {
            // Fades from the panel that is showing to the bicycle panel, then records the new
            // panel so the next transition starts from it.
            StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_frame, isEnd: true));
            m_currentActivePanel = m_frame;
            // Keeps owned bicycle ids that have both a valid master entry and a store entry, pairs
            // the two, sorts by master Id and upcasts to ItemDataBase for the scroll; e.g. owned
            // ids 7, 3 and 9 with no store entry for 9 give two items, ordered by the master Ids
            // of 3 and 7.
            m_frameBicycleScroll.Initialize((from x in (from x in RuntimeData.user.info.garage.bicycleId
                                                        where m_configDataManager.GetMasterBicycleStore(x).IsValid && GetBicycleStore(x) != null
                                                        select new StoreData<MasterStoreBicycle>(GetBicycleStore(x), m_configDataManager.GetMasterBicycleStore(x)))
                                            orderby x.config.Id
                                            select x).ToList<ItemDataBase>());
        });
        m_shirtButton.onClick.AddListener(delegate
        {
            StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_shirt, isEnd: true));
            m_currentActivePanel = m_shirt;
            // Same join as the bicycle list, over owned avatar ids with shirt master entries.
            m_avatarStoreScroll.Initialize((from x in (from x in RuntimeData.user.info.garage.avatarId
                                                       where m_configDataManager.GetMasterStoreShirt(x).IsValid && GetAvatarStore(x) != null
                                                       select new StoreData<MasterStoreShirt>(GetAvatarStore(x), m_configDataManager.GetMasterStoreShirt(x)))
                                            orderby x.config.Id
                                            select x).ToList<ItemDataBase>());
        });
        m_helmetStoreScroll.OnClickOneScrollItem = OnClickHelmetItem;
        m_helmetStoreScroll.OnCreateOneItem = OnCreatItem;
        m_helmetButton.onClick.AddListener(delegate
        {
            StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_helmet, isEnd: true));
            m_currentActivePanel = m_helmet;
            // Same join again, over owned helmet ids with helmet master entries.
            m_helmetStoreScroll.Initialize((from x in (from x in RuntimeData.user.info.garage.helmetId
                                                       where m_configDataManager.GetMasterStoreHelmet(x).IsValid && GetHelmetStore(x) != null
                                                       select new StoreData<MasterStoreHelmet>(GetHelmetStore(x), m_configDataManager.GetMasterStoreHelmet(x)))
                                            orderby x.config.Id
                                            select x).ToList<ItemDataBase>());
        });
        m_itemButton.onClick.AddListener(delegate
        {
            // In GameScene with IsUseItem set, the button opens no list: it triggers the item back
            // and main back handlers and hands over to GameController's item selection view.
            if (SceneManager.GetActiveScene().name == "GameScene" && SingletonMonoBehaviour<GameController>.Instance.IsUseItem)
            {
                m_itemButtonBack.onClick?.Invoke();
                m_backButton.onClick?.Invoke();
                SingletonMonoBehaviour<GameController>.Instance.OpenSelectItemView();
            }
            else
            {
                // Lists garage items with a positive quantity, each paired with the first runtime
                // special item of the same id (null if there is none) and its master item, ordered
                // by id.
                m_specialItemStoreScroll.Initialize((from x in (from x in RuntimeData.user.info.garage.items
                                                                where x.quantity > 0
                                                                select new StoreData<MasterItem>(RuntimeData.specialItems.FirstOrDefault((SpecialItem t) => t.id == x.id), m_configDataManager.GetMasterItem(x.id)))
                                                    orderby x.id
                                                    select x).ToList<ItemDataBase>());
            }
        });
        // Closing sends the current selections the same way an item click does.
        btnClose.onClick.AddListener(UpdateChanges);
        // Fire-and-forget fetch of the in-use bicycle's description; the text updates when the
        // call completes.
        GetBicycleInfo(RuntimeData.user.info.garage.useBicycleId).Forget();
        btnsDisables.ForEach(delegate (Button btn)
        {
            btn.onClick.AddListener(delegate
            {
                UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください").SetTitle("シェアライド");
            });
        });
    }

    /// <summary>
    /// Clears stored new flags against the owned bicycle ids and updates the badge. With checkIN
    /// true, as OnCreatItem passes, it stays on the current panel. Otherwise it returns to m_main,
    /// fading only when the object is active, because Unity cannot start a coroutine on an inactive
    /// object, which is the case during OnDisable.
    /// </summary>
    public void CheckNewStatusBicycle(bool checkIN = false)
    {
        m_garageNewStatusRepository.ResetIfNeeded(StoreItemType.Bicycle, RuntimeData.user.info.garage.bicycleId);
        m_framButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasBicycleNewGarageItem);
        _ = m_garageNewStatusRepository.HasNewGarageItem;
        if (!checkIN) {
            if (base.gameObject.activeInHierarchy) {
                StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_main, isEnd: true));
            }
            m_currentActivePanel = m_main;
        }
    }

    /// <summary>
    /// Deactivates the four panels so that only the one faded in afterwards is visible; the item
    /// panel is not among them.
    /// </summary>
    private void HideAll()
    {
        m_main.SetActive(value: false);
        m_frame.SetActive(value: false);
        m_helmet.SetActive(value: false);
        m_shirt.SetActive(value: false);
    }

    /// <summary>
    /// Avatar version of CheckNewStatusBicycle, with the same checkIN and activeInHierarchy
    /// handling.
    /// </summary>
    public void CheckNewStatusAvatar(bool checkIN = false)
    {
        m_garageNewStatusRepository.ResetIfNeeded(StoreItemType.Avatar, RuntimeData.user.info.garage.avatarId);
        m_shirtButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasAvatarNewGarageItem);
        _ = m_garageNewStatusRepository.HasNewGarageItem;
        if (!checkIN) {
            if (base.gameObject.activeInHierarchy) {
                StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_main, isEnd: true));
            }
            m_currentActivePanel = m_main;
        }
    }

    /// <summary>
    /// Helmet version of CheckNewStatusBicycle, with the same checkIN and activeInHierarchy
    /// handling.
    /// </summary>
    public void CheckNewStatusHelmet(bool checkIN = false)
    {
        m_garageNewStatusRepository.ResetIfNeeded(StoreItemType.Helmet, RuntimeData.user.info.garage.helmetId);
        m_helmetButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasHelmetNewGarageItem);
        _ = m_garageNewStatusRepository.HasNewGarageItem;
        if (!checkIN) {
            if (base.gameObject.activeInHierarchy) {
                StartCoroutine(FadeController.Instance.ScreenTransit(m_currentActivePanel, m_main, isEnd: true));
            }
            m_currentActivePanel = m_main;
        }
    }

    /// <summary>
    /// Hides all panels, sets badges from the repository's stored state and starts the four store
    /// fetches without awaiting them, so a category opened before its fetch completes lists
    /// nothing. It then fades in the main panel and records it as active.
    /// </summary>
    private void OnEnable()
    {
        HideAll();
        m_framButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasBicycleNewGarageItem);
        m_shirtButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasAvatarNewGarageItem);
        m_helmetButton?.transform.Find("NewBadge").gameObject.SetActive(m_garageNewStatusRepository.HasHelmetNewGarageItem);
        GetBicycleStoreList().Forget();
        GetAvatarStoreList().Forget();
        GetHelmetStoreList().Forget();
        GetSpecialItemStoreList().Forget();
        StartCoroutine(FadeController.Instance.ScreenFadeIn(m_main));
        m_currentActivePanel = m_main;
    }

    /// <summary>
    /// true shows the lock buttons and makes every navigation button non-interactable; false
    /// reverses both. The flag also blocks item clicks in the three click handlers.
    /// </summary>
    public void JoinSRUpdateBtnState(bool isReady)
    {
        btnsDisables.ForEach(delegate (Button btn)
        {
            btn.SetActive(isReady);
        });
        isJoinSRReady = isReady;
        m_framButton.interactable = !isReady;
        m_shirtButton.interactable = !isReady;
        m_helmetButton.interactable = !isReady;
        m_itemButton.interactable = !isReady;
        m_framButtonBack.interactable = !isReady;
        m_shirtButtonBack.interactable = !isReady;
        m_helmetButtonBack.interactable = !isReady;
        m_itemButtonBack.interactable = !isReady;
        m_backButton.interactable = !isReady;
    }

    private void OnDestroy()
    {
        m_garageNewStatusRepository.Dispose();
    }

    private bool isValidBicycle(int id)
    {
        if (m_bicycleStoreList != null)
        {
            Bicycle[] bicycleStoreList = m_bicycleStoreList;
            foreach (Bicycle bicycle in bicycleStoreList)
            {
                if (bicycle.id == id)
                {
                    if (m_configDataManager.GetMasterBicycleStore(bicycle.id).IsValid)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        return false;
    }

    private bool isValidAvatar(int id)
    {
        if (m_avatarStoreList != null)
        {
            Avatar[] avatarStoreList = m_avatarStoreList;
            foreach (Avatar avatar in avatarStoreList)
            {
                if (avatar.id == id)
                {
                    if (m_configDataManager.GetMasterBicycleStore(avatar.id).IsValid)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Linear search for the first store entry with the given id; returns null when the list has
    /// not arrived yet or the id is absent. The list queries call it twice per owned id.
    /// </summary>
    private Bicycle GetBicycleStore(int id)
    {
        if (m_bicycleStoreList != null)
        {
            Bicycle[] bicycleStoreList = m_bicycleStoreList;
            foreach (Bicycle bicycle in bicycleStoreList)
            {
                if (bicycle.id == id)
                {
                    return bicycle;
                }
            }
            return null;
        }
        return null;
    }

    private Avatar GetAvatarStore(int id)
    {
        if (m_avatarStoreList != null)
        {
            Avatar[] avatarStoreList = m_avatarStoreList;
            foreach (Avatar avatar in avatarStoreList)
            {
                if (avatar.id == id)
                {
                    return avatar;
                }
            }
            return null;
        }
        return null;
    }

    private Helmet GetHelmetStore(int id)
    {
        if (m_helmetStoreList != null)
        {
            Helmet[] helmetStoreList = m_helmetStoreList;
            foreach (Helmet helmet in helmetStoreList)
            {
                if (helmet.id == id)
                {
                    return helmet;
                }
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Runs as the scroll creates each item. The item whose master Id equals the highlighted item's
    /// id, or the in-use id when nothing is highlighted, is selected and remembered. Every other
    /// item has its new flag stored as false, so listing an item clears its new mark. E.g. with
    /// useBicycleId 5 and no selection, items 3, 5 and 8 give 5 selected, while 3 and 8 are marked
    /// not new.
    /// </summary>
    private void OnCreatItem(UIScrollItemBase item)
    {
        BicycleItemStore bicycleItemStore = item as BicycleItemStore;
        if (bicycleItemStore != null)
        {
            MasterStoreBicycle config = ((StoreData<MasterStoreBicycle>)bicycleItemStore.CurrentData).config;
            Debug.Log($"Runtime {RuntimeData.user.info.garage.useBicycleId} ; {bicycleItemStore.MyIndex} : {config.Id}");
            if (config.Id == ((m_currentBicycleItemSelected == null) ? RuntimeData.user.info.garage.useBicycleId : (m_currentBicycleItemSelected.CurrentData as StoreData<MasterStoreBicycle>).id))
            {
                bicycleItemStore.Select();
                m_currentBicycleItemSelected = bicycleItemStore;
            }
            else
            {
                bicycleItemStore.UnSelect();
                m_garageNewStatusRepository.Set(StoreItemType.Bicycle, config.Id, isNew: false);
            }
            // checkIN true refreshes the badge without leaving the open panel.
            CheckNewStatusBicycle(checkIN: true);
        }
        else
        {
            ShirtItemStore shirtItemStore = item as ShirtItemStore;
            if (shirtItemStore != null)
            {
                MasterStoreShirt config2 = ((StoreData<MasterStoreShirt>)shirtItemStore.CurrentData).config;
                if (config2.Id == ((m_currentAvatarItemSelected == null) ? RuntimeData.user.info.garage.useAvatarId : (m_currentAvatarItemSelected.CurrentData as StoreData<MasterStoreShirt>).id))
                {
                    shirtItemStore.Select();
                    m_currentAvatarItemSelected = shirtItemStore;
                }
                else
                {
                    shirtItemStore.UnSelect();
                    m_garageNewStatusRepository.Set(StoreItemType.Avatar, config2.Id, isNew: false);
                }
                CheckNewStatusAvatar(checkIN: true);
            }
            else
            {
                HelmetItemStore helmetItemStore = item as HelmetItemStore;
                if (helmetItemStore != null)
                {
                    MasterStoreHelmet config3 = ((StoreData<MasterStoreHelmet>)helmetItemStore.CurrentData).config;
                    if (config3.Id == ((m_currentHelmetItemSelected == null) ? RuntimeData.user.info.garage.useHelmetId : (m_currentHelmetItemSelected.CurrentData as StoreData<MasterStoreHelmet>).id))
                    {
                        helmetItemStore.Select();
                        m_currentHelmetItemSelected = helmetItemStore;
                    }
                    else
                    {
                        helmetItemStore.UnSelect();
                        m_garageNewStatusRepository.Set(StoreItemType.Helmet, config3.Id, isNew: false);
                    }
                    CheckNewStatusHelmet(checkIN: true);
                }
            }
        }
    }

    /// <summary>
    /// Order matters: the previous highlight is cleared before the new one is set and remembered,
    /// so UpdateChanges reads the new pick. Each click therefore posts at once, then loads the
    /// description and clears the item's new flag.
    /// </summary>
    private void OnClickBicycleItem(UIScrollItemBase item)
    {
        if (isJoinSRReady)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください").SetTitle("シェアライド");
            return;
        }
        BicycleItemStore bicycleItemStore = item as BicycleItemStore;
        m_currentBicycleItemSelected?.UnSelect();
        bicycleItemStore.Select();
        m_currentBicycleItemSelected = bicycleItemStore;
        StoreData<MasterStoreBicycle> storeData = (StoreData<MasterStoreBicycle>)bicycleItemStore.CurrentData;
        MasterStoreBicycle config = storeData.config;
        ChangeBicycleVisual(config.Id);
        UpdateChanges();
        GetBicycleInfo(storeData.id).Forget();
        if (bicycleItemStore.IsNew)
        {
            bicycleItemStore.IsNew = false;
            m_garageNewStatusRepository.Set(StoreItemType.Bicycle, storeData.id, bicycleItemStore.IsNew);
        }
    }

    /// <summary>
    /// Same flow as the bicycle click, without the description fetch.
    /// </summary>
    private void OnClickAvartarItem(UIScrollItemBase item)
    {
        if (isJoinSRReady)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください").SetTitle("シェアライド");
            return;
        }
        ShirtItemStore shirtItemStore = item as ShirtItemStore;
        m_currentAvatarItemSelected?.UnSelect();
        shirtItemStore.Select();
        m_currentAvatarItemSelected = shirtItemStore;
        StoreData<MasterStoreShirt> storeData = (StoreData<MasterStoreShirt>)shirtItemStore.CurrentData;
        MasterStoreShirt config = storeData.config;
        ChangeAvatarVisual(config.Id);
        UpdateChanges();
        if (shirtItemStore.IsNew)
        {
            shirtItemStore.IsNew = false;
            m_garageNewStatusRepository.Set(StoreItemType.Avatar, storeData.id, shirtItemStore.IsNew);
        }
    }

    /// <summary>
    /// Same flow as the avatar click, for helmets.
    /// </summary>
    private void OnClickHelmetItem(UIScrollItemBase item)
    {
        if (isJoinSRReady)
        {
            UIPopupManager.CreatePopup<UIPopupBase>("準備完了を解除してください").SetTitle("シェアライド");
            return;
        }
        HelmetItemStore helmetItemStore = item as HelmetItemStore;
        m_currentHelmetItemSelected?.UnSelect();
        helmetItemStore.Select();
        m_currentHelmetItemSelected = helmetItemStore;
        StoreData<MasterStoreHelmet> storeData = (StoreData<MasterStoreHelmet>)helmetItemStore.CurrentData;
        MasterStoreHelmet config = storeData.config;
        ChangeHelmetVisual(config.Id);
        UpdateChanges();
        if (helmetItemStore.IsNew)
        {
            helmetItemStore.IsNew = false;
            m_garageNewStatusRepository.Set(StoreItemType.Helmet, storeData.id, helmetItemStore.IsNew);
        }
    }

    /// <summary>
    /// Looks up the asset by master Id and gives the same bike material to both models; a missing
    /// asset yields a null material. Only the last argument differs between the two calls.
    /// </summary>
    private void ChangeBicycleVisual(int index)
    {
        Material bikeMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index)?.BikeMaterial;
        customPlayer?.SetupPlayer(null, bikeMaterial, false, false, true);
        showRoomCustomPlayer?.SetupPlayer(null, bikeMaterial, false, false, false);
    }

    /// <summary>
    /// Like ChangeBicycleVisual, but the body material is passed in the first slot and null in the
    /// second.
    /// </summary>
    private void ChangeAvatarVisual(int index)
    {
        Material bodyMaterial = AssetModels.Instance.GetCharacterAvatarAsset(index)?.BodyMaterial;
        customPlayer?.SetupPlayer(bodyMaterial, null, false, false, true);
        showRoomCustomPlayer?.SetupPlayer(bodyMaterial, null, false, false, false);
    }

    /// <summary>
    /// Each model that exists gets the helmet material of the asset looked up by master Id.
    /// </summary>
    private void ChangeHelmetVisual(int index)
    {
        if (customPlayer != null)
        {
            Material helmetMaterial = (customPlayer.isModelMale() ? AssetModels.Instance.GetCharacterAvatarAsset(index)?.HelmetMaterial : AssetModels.Instance.GetCharacterAvatarAsset(index)?.HelmetMaterial);
            customPlayer.SetupPlayerWithHelmet(helmetMaterial);
        }
        if (showRoomCustomPlayer != null)
        {
            Material helmetMaterial2 = (showRoomCustomPlayer.isModelMale() ? AssetModels.Instance.GetCharacterAvatarAsset(index)?.HelmetMaterial : AssetModels.Instance.GetCharacterAvatarAsset(index)?.HelmetMaterial);
            showRoomCustomPlayer.SetupPlayerWithHelmet(helmetMaterial2);
        }
    }

    /// <summary>
    /// Requests run one after another. The bicycle is sent whenever one is selected, with the frame
    /// color, for example 2.5 sent as "2.5". The avatar and helmet are sent only when they differ
    /// from the in-use ids. Failures are only logged, and nothing is rolled back on the models.
    /// </summary>
    private async UniTask ChangeBicycleAndAvatar()
    {
        if (m_currentBicycleItemSelected != null)
        {
            StoreData<MasterStoreBicycle> storeData = (m_currentBicycleItemSelected.CurrentData as StoreData<MasterStoreBicycle>);
            if (storeData.id != RuntimeData.user.info.garage.useBicycleId)
            {
                var (flags, obj) = await Customize.ChangeBicycle(new PutCustomizeBicycleRequest.PutObject
                {
                    Id = storeData.id,
                    FrameChangeState = 0,
                    FrameColor = ((currentBikeColor == -1f) ? "string" : currentBikeColor + "")
                });
                if (flags)
                {
                    Debug.Log("Change Bicycle Successfully");
                }
                else
                {
                    Debug.Log("Change Bicycle Failed");
                }
            }
            else
            {
                var (flags, obj) = await Customize.ChangeBicycle(new PutCustomizeBicycleRequest.PutObject
                {
                    Id = storeData.id,
                    FrameChangeState = 0,
                    FrameColor = ((currentBikeColor == -1f) ? "string" : currentBikeColor + "")
                });
                if (flags)
                {
                    Debug.Log("Change Bicycle Successfully");
                }
                else
                {
                    Debug.Log("Change Bicycle Failed");
                }
            }
        }
        if (m_currentAvatarItemSelected != null)
        {
            StoreData<MasterStoreShirt> storeData2 = (m_currentAvatarItemSelected.CurrentData as StoreData<MasterStoreShirt>);
            if (storeData2.id != RuntimeData.user.info.garage.useAvatarId)
            {
                var (flags, obj) = await Customize.ChangeAvatar(new PutCustomizeAvatarRequest.PutObject
                {
                    Id = storeData2.id
                });
                if (flags)
                {
                    Debug.Log("Change Avatar Successfully");
                }
                else
                {
                    Debug.Log("Change Avatar Failed");
                }
            }
        }
        if (m_currentHelmetItemSelected != null)
        {
            StoreData<MasterStoreHelmet> storeData3 = (m_currentHelmetItemSelected.CurrentData as StoreData<MasterStoreHelmet>);
            if (storeData3.id != RuntimeData.user.info.garage.useHelmetId)
            {
                var (flags, obj) = await Customize.ChangeHelmet(new PutCustomizeHelmetRequest.PutObject
                {
                    Id = storeData3.id
                });
                if (flags)
                {
                    Debug.Log("Change Helmet Successfully");
                }
                else
                {
                    Debug.Log("Change Helmet Failed");
                }
            }
        }
        // Reset so that a later send without a new color choice uses the literal again.
        currentBikeColor = -1f;
        // Refreshes user info so that later comparisons see the new in-use ids; it is not awaited,
        // so a call that follows at once may still compare against the old ids.
        GetUserInfo().Forget();
    }

    private async UniTask GetUserInfo()
    {
        await User.GetUserInfo();
    }

    /// <summary>
    /// Shows the name and, on the next line, the overview inside a size 25 rich-text tag.
    /// </summary>
    private async UniTask GetBicycleInfo(int id)
    {
        var bicycle = await Customize.GetBicycleFromId(id);
        descriptionText.text = bicycle.name + "\n<size= 25>" + bicycle.overview + "</size>";
    }

    /// <summary>
    /// Fire-and-forget; calls are not queued, so two quick clicks start two overlapping send
    /// sequences.
    /// </summary>
    public void UpdateChanges()
    {
        ChangeBicycleAndAvatar().Forget();
    }

    /// <summary>
    /// Stores the fetched array, which unblocks the bicycle list query, then logs its length.
    /// </summary>
    private async UniTask GetBicycleStoreList()
    {
        var result = await Store.GetBicycleStoreList();
        m_bicycleStoreList = result;
        Debug.Log($"GetBicycleStoreList {m_bicycleStoreList.Length}");
    }

    private async UniTask GetAvatarStoreList()
    {
        var result = await Store.GetAvatarStoreList();
        m_avatarStoreList = result;
        Debug.Log($"GetAvatarStoreList {m_avatarStoreList.Length}");
    }

    private async UniTask GetHelmetStoreList()
    {
        var result = await Store.GetHelmetStoreList();
        m_helmetStoreList = result;
        Debug.Log($"GetHelmetStoreList {m_helmetStoreList.Length}");
    }

    /// <summary>
    /// Stored only; no other method in this class reads this array.
    /// </summary>
    private async UniTask GetSpecialItemStoreList()
    {
        var result = await Store.GetSpecialItemStoreList();
        m_specialItemStoreList = result;
    }

    /// <summary>
    /// The three CheckNewStatus calls use checkIN false; since the object is inactive at this
    /// point, no fade starts, but the active panel becomes m_main. The lock state, button states
    /// and selections are then reset, so the next opening highlights the in-use items.
    /// </summary>
    private void OnDisable()
    {
        CheckNewStatusHelmet();
        CheckNewStatusBicycle();
        CheckNewStatusAvatar();
        HideAll();
        isJoinSRReady = false;
        btnsDisables.ForEach(delegate (Button btn)
        {
            btn.SetActive(value: false);
        });
        m_framButton.interactable = true;
        m_shirtButton.interactable = true;
        m_helmetButton.interactable = true;
        m_itemButton.interactable = true;
        m_framButtonBack.interactable = true;
        m_shirtButtonBack.interactable = true;
        m_helmetButtonBack.interactable = true;
        m_itemButtonBack.interactable = true;
        m_backButton.interactable = true;
        m_currentAvatarItemSelected = null;
        m_currentBicycleItemSelected = null;
        m_currentHelmetItemSelected = null;
    }
}
