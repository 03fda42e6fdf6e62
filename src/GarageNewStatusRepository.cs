/*
 * Tracks which owned garage items (bicycles, avatars, helmets) should show a "new" badge, keeping
 * all state in PlayerPrefs through the inherited repository accessors. Each item type has a
 * per-item badge bool, a per-type "has new" flag, and a container array of item ids already
 * accounted for, plus a per-user dictionary copy of that array. CheckStatus compares the runtime
 * garage and store lists against the container to raise or drop badges. ResetIfNeeded and Reset
 * rewrite the container and lower flags, while Save and Load move container contents into and out
 * of the per-user dictionary. HasNewGarageItem combines the three flags and pushes the result into
 * the reactive property.
 */
using System.Collections.Generic;
using System.Linq;
using WELVOVEX;
using UnityEngine;
using Zenject;

public class GarageNewStatusRepository : PlayerPrefsRepository, IReadOnlyGarageStatusRepository, System.IDisposable, IRestorable
{
    /// <summary>
    /// Per-type flags. Set(true) raises them, and only ResetIfNeeded, Reset or DeleteData lower
    /// them.
    /// </summary>
    const string HasBicycleNewGarageItemKey = "HasBicycleNewGarageItem";
    const string HasAvatarNewGarageItemKey = "HasAvatarNewGarageItem";
    const string HasHelmetNewGarageItemKey = "HasHelmetNewGarageItem";
    /// <summary>
    /// Dictionaries keyed by user id that hold each user's saved container. These are the only keys
    /// Backup and Restore cover, and DeleteData leaves them in place.
    /// </summary>
    const string BicycleGarageItemDictionaryKey = "BicycleGarageItemContainerList";
    const string AvatarGarageItemDictionaryKey = "AvatarGarageItemContainerList";
    const string HelmetGarageItemDictionaryKey = "HelmetGarageItemContainerList";
    /// <summary>
    /// Current container arrays of item ids already taken into account, which CheckStatus checks
    /// before badging an item.
    /// </summary>
    const string BicycleGarageItemContainerKey = "BicycleGarageItemContainer";
    const string AvatarGarageItemContainerKey = "AvatarGarageItemContainer";
    const string HelmetGarageItemContainerKey = "HelmetGarageItemContainer";
    /// <summary>
    /// Snapshots of the per-user dictionaries taken by Backup and written back by Restore.
    /// </summary>
    string m_BicycleGarageDataBackupString;
    string m_AvatarGarageDataBackupString;
    string m_HelmetGarageDataBackupString;
    /// <summary>
    /// Filled by Zenject field injection, not by the constructor. Supplies the master store lists
    /// used by Load and CheckStatus.
    /// </summary>
    [Inject] readonly ConfigDataManager m_configDataManager;


    public IReadOnlyReactiveProperty<bool> NewGarageItemReactiveProperty => m_newGarageItemReactiveProperty;

    readonly ReactiveProperty<bool> m_newGarageItemReactiveProperty = new ReactiveProperty<bool>();

    /// <summary>
    /// Gives each type its own key space so equal ids of different types don't collide, e.g.
    /// Bicycle and 12 give "BicycleGarageItemNewBadge12".
    /// </summary>
    private string ConvertToKey(StoreItemType type, int masterGarageItemId)
    {
        return string.Format("{0}GarageItemNewBadge{1}", type, masterGarageItemId);
    }

    [Inject]
    public GarageNewStatusRepository()
    {
    }

    /// <summary>
    /// Read again on every access, with "{}" as the default when nothing is stored. Save changes
    /// the result and writes it back with Set.
    /// </summary>
    Dictionary<int, int[]> BicycleGarageItemDictionary =>
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(BicycleGarageItemDictionaryKey, "{}");

    Dictionary<int, int[]> AvatarGarageItemDictionary =>
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(AvatarGarageItemDictionaryKey, "{}");

    Dictionary<int, int[]> HelmetGarageItemDictionary =>
        ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(HelmetGarageItemDictionaryKey, "{}");

    /// <summary>
    /// Restores a user's saved container only when no current container is stored (first run or
    /// after DeleteData) and the dictionary has an entry for userId. It first deletes the badge of
    /// every master store item of that type and writes a false badge for the in-use item.
    /// CheckStatus then badges only owned items missing from the restored container. The avatar and
    /// helmet blocks repeat the bicycle steps.
    /// </summary>
    public void Load(int userId)
    {
        if (!PlayerPrefs.HasKey(BicycleGarageItemContainerKey)
            && BicycleGarageItemDictionary.TryGetValue(userId, out var savedBicycleContainer))
        {
            foreach (var store in m_configDataManager.masterStoreBicycleContainer.DataList)
            {
                Delete(StoreItemType.Bicycle, store.Id);
            }

            // Set(false) writes only the badge and leaves the bicycle flag as it was.
            Set(StoreItemType.Bicycle, RuntimeData.user.info.garage.useBicycleId, false);
            BicycleGarageItemContainer = savedBicycleContainer;
        }

        if (!PlayerPrefs.HasKey(AvatarGarageItemContainerKey)
            && AvatarGarageItemDictionary.TryGetValue(userId, out var savedAvatarContainer))
        {
            foreach (var store in m_configDataManager.masterShirtStoreContainer.DataList)
            {
                Delete(StoreItemType.Avatar, store.Id);
            }

            Set(StoreItemType.Avatar, RuntimeData.user.info.garage.useAvatarId, false);
            AvatarGarageItemContainer = savedAvatarContainer;
        }

        if (!PlayerPrefs.HasKey(HelmetGarageItemContainerKey)
            && HelmetGarageItemDictionary.TryGetValue(userId, out var savedHelmetContainer))
        {
            foreach (var store in m_configDataManager.masterHelmetStoreContainer.DataList)
            {
                Delete(StoreItemType.Helmet, store.Id);
            }

            Set(StoreItemType.Helmet, RuntimeData.user.info.garage.useHelmetId, false);
            HelmetGarageItemContainer = savedHelmetContainer;
        }
    }


    /// <summary>
    /// "[]" is the default when nothing is stored, and the setter writes through to PlayerPrefs at
    /// once.
    /// </summary>
    int[] BicycleGarageItemContainer
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(BicycleGarageItemContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set(BicycleGarageItemContainerKey, value);
    }

    int[] AvatarGarageItemContainer
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(AvatarGarageItemContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set(AvatarGarageItemContainerKey, value);
    }

    int[] HelmetGarageItemContainer
    {
        get => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(HelmetGarageItemContainerKey, "[]");
        set => ((IPlayerPrefsRepository)this).Set(HelmetGarageItemContainerKey, value);
    }

    public bool HasAvatarNewGarageItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasAvatarNewGarageItemKey, false);
    public bool HasBicycleNewGarageItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasBicycleNewGarageItemKey, false);
    public bool HasHelmetNewGarageItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(HasHelmetNewGarageItemKey, false);

    /// <summary>
    /// Reading this getter also updates the reactive property, so callers use it to notify
    /// observers.
    /// </summary>
    public bool HasNewGarageItem
    {
        get
        {
            var hasNewGarageItem = HasAvatarNewGarageItem || HasBicycleNewGarageItem || HasHelmetNewGarageItem;
            m_newGarageItemReactiveProperty.Value = hasNewGarageItem;
            return hasNewGarageItem;
        }
    }

    /// <summary>
    /// Skips the in-use item of each type. An owned item whose master entry is invalid, or which is
    /// absent from the runtime store list, loses its badge key; any other item gets a true badge if
    /// the container lacks it. Example: owned bicycles [1,2,3], using 1, container [2] leaves 2
    /// alone and badges 3, which raises the bicycle flag.
    /// </summary>
    public void CheckStatus()
    {
        var hasNewItem = false;
        foreach (var bicycleId in RuntimeData.user.info.garage.bicycleId.Where(x => x != RuntimeData.user.info.garage.useBicycleId))
        {
            if (!m_configDataManager.GetMasterBicycleStore(bicycleId).IsValid || !RuntimeData.bicycleStores.Any(x => x.id == bicycleId))
            {
                hasNewItem = true;
                Delete(StoreItemType.Bicycle, bicycleId);
            }
            else
            {
                if (!BicycleGarageItemContainer.Contains(bicycleId))
                {
                    Set(StoreItemType.Bicycle, bicycleId, true);
                }
            }
        }

        // After any item is dropped, the container is rebuilt from every owned id, the in-use one
        // included, and the flag may be lowered. hasNewItem is cleared so the next type starts
        // fresh.
        if (hasNewItem)
        {
            ResetIfNeeded(StoreItemType.Bicycle, RuntimeData.user.info.garage.bicycleId);
            hasNewItem = false;
        }

        foreach (var avatarId in
            RuntimeData.user.info.garage.avatarId.Where(x => x != RuntimeData.user.info.garage.useAvatarId))
        {
            if (!m_configDataManager.GetMasterStoreShirt(avatarId).IsValid || !RuntimeData.avatarStores.Any(x => x.id == avatarId))
            {
                hasNewItem = true;
                Delete(StoreItemType.Avatar, avatarId);
            }
            else
            {
                if (!AvatarGarageItemContainer.Contains(avatarId))
                {
                    Set(StoreItemType.Avatar, avatarId, true);
                }
            }
        }

        if (hasNewItem)
        {
            ResetIfNeeded(StoreItemType.Avatar, RuntimeData.user.info.garage.avatarId);
            hasNewItem = false;
        }

        foreach (var helmetId in RuntimeData.user.info.garage.helmetId.Where(x => x != RuntimeData.user.info.garage.useHelmetId))
        {
            if (!m_configDataManager.GetMasterStoreHelmet(helmetId).IsValid || !RuntimeData.helmetStores.Any(x => x.id == helmetId))
            {
                hasNewItem = true;
                Delete(StoreItemType.Helmet, helmetId);
            }
            else
            {
                if (!HelmetGarageItemContainer.Contains(helmetId))
                {
                    Set(StoreItemType.Helmet, helmetId, true);
                }
            }
        }

        if (hasNewItem)
        {
            ResetIfNeeded(StoreItemType.Helmet, RuntimeData.user.info.garage.helmetId);
        }

        // Discarded read that pushes the combined flag into the reactive property.
        var _ = HasNewGarageItem;
    }

    /// <summary>
    /// A missing key reads as false, so deleted badges count as not new.
    /// </summary>
    public bool Get(StoreItemType type, int masterGarageItemId)
    {
        var key = ConvertToKey(type, masterGarageItemId);
        var value = ((IReadOnlyPlayerPrefsRepository)this).GetBool(key, false);
        return value;
    }

    /// <summary>
    /// Only a true value raises the type's flag; a false value never lowers it, so clearing flags
    /// is left to ResetIfNeeded and Reset.
    /// </summary>
    public void Set(StoreItemType type, int masterGarageItemId, bool isNew)
    {
        var key = ConvertToKey(type, masterGarageItemId);
        ((IPlayerPrefsRepository)this).SetBool(key, isNew);

        if (isNew)
        {
            switch (type)
            {
                case StoreItemType.Bicycle: ((IPlayerPrefsRepository)this).SetBool(HasBicycleNewGarageItemKey, isNew); break;
                case StoreItemType.Avatar: ((IPlayerPrefsRepository)this).SetBool(HasAvatarNewGarageItemKey, isNew); break;
                case StoreItemType.Helmet: ((IPlayerPrefsRepository)this).SetBool(HasHelmetNewGarageItemKey, isNew); break;
            }
        }
    }

    /// <summary>
    /// The HasKey check skips ids that have no badge stored. The type flag is not touched here.
    /// </summary>
    public void Delete(StoreItemType type, int masterStoreItemId)
    {
        var key = ConvertToKey(type, masterStoreItemId);
        if (PlayerPrefs.HasKey(key)) PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// Reuses the array when the input already is an int[]. showNewItems is lazy and counts ids
    /// whose badge is not true. The flag is lowered only when no id has a true badge. Example: ids
    /// [4,7] with 7 badged gives 1 ≠ 2, so the flag stays. Empty input gives 0 == 0 and lowers it.
    /// In every case the container becomes all the given ids.
    /// </summary>
    public void ResetIfNeeded(StoreItemType type, IEnumerable<int> masterGarageItemIds)
    {
        var masterGarageItemIdsArray = masterGarageItemIds as int[] ?? masterGarageItemIds.ToArray();
        var initialCount = masterGarageItemIdsArray.Count();
        var showNewItems = masterGarageItemIdsArray.Where(x => !Get(type, x));
        switch (type)
        {
            case StoreItemType.Bicycle:
                if (initialCount == showNewItems.Count())
                {
                    ((IPlayerPrefsRepository)this).SetBool(HasBicycleNewGarageItemKey, false);
                }

                BicycleGarageItemContainer = masterGarageItemIdsArray.ToArray();
                break;
            case StoreItemType.Avatar:
                if (initialCount == showNewItems.Count())
                {
                    ((IPlayerPrefsRepository)this).SetBool(HasAvatarNewGarageItemKey, false);
                }

                AvatarGarageItemContainer = masterGarageItemIdsArray.ToArray();
                break;
            case StoreItemType.Helmet:
                if (initialCount == showNewItems.Count())
                {
                    ((IPlayerPrefsRepository)this).SetBool(HasHelmetNewGarageItemKey, false);
                }

                HelmetGarageItemContainer = masterGarageItemIdsArray.ToArray();
                break;
        }
    }

    /// <summary>
    /// Unconditional form: writes false badges for every id, lowers the type flag, and sets the
    /// container to the ids.
    /// </summary>
    public void Reset(StoreItemType type, IEnumerable<int> masterGarageItemIds)
    {
        foreach (var id in masterGarageItemIds)
        {
            Set(type, id, false);
        }

        switch (type)
        {
            case StoreItemType.Bicycle:
                ((IPlayerPrefsRepository)this).SetBool(HasBicycleNewGarageItemKey, false);
                BicycleGarageItemContainer = masterGarageItemIds.ToArray();
                break;
            case StoreItemType.Avatar:
                ((IPlayerPrefsRepository)this).SetBool(HasAvatarNewGarageItemKey, false);
                AvatarGarageItemContainer = masterGarageItemIds.ToArray();
                break;
            case StoreItemType.Helmet:
                ((IPlayerPrefsRepository)this).SetBool(HasHelmetNewGarageItemKey, false);
                HelmetGarageItemContainer = masterGarageItemIds.ToArray();
                break;
        }
    }

    /// <summary>
    /// Captures only the per-user dictionaries; containers, flags and badges are not included.
    /// </summary>
    public void Backup()
    {
        m_BicycleGarageDataBackupString = PlayerPrefs.GetString(BicycleGarageItemDictionaryKey, "{}");
        m_AvatarGarageDataBackupString = PlayerPrefs.GetString(AvatarGarageItemDictionaryKey, "{}");
        m_HelmetGarageDataBackupString = PlayerPrefs.GetString(HelmetGarageItemDictionaryKey, "{}");
    }

    public void Restore()
    {
        PlayerPrefs.SetString(BicycleGarageItemDictionaryKey, m_BicycleGarageDataBackupString);
        PlayerPrefs.SetString(AvatarGarageItemDictionaryKey, m_AvatarGarageDataBackupString);
        PlayerPrefs.SetString(HelmetGarageItemDictionaryKey, m_HelmetGarageDataBackupString);
    }

    /// <summary>
    /// Keeps the per-user dictionaries and per-item badges. Because the container keys are gone,
    /// the next Load can restore from the dictionary.
    /// </summary>
    public void DeleteData()
    {
        PlayerPrefs.DeleteKey(BicycleGarageItemContainerKey);
        PlayerPrefs.DeleteKey(AvatarGarageItemContainerKey);
        PlayerPrefs.DeleteKey(HelmetGarageItemContainerKey);
        PlayerPrefs.DeleteKey(HasBicycleNewGarageItemKey);
        PlayerPrefs.DeleteKey(HasAvatarNewGarageItemKey);
        PlayerPrefs.DeleteKey(HasHelmetNewGarageItemKey);
    }

    /// <summary>
    /// Stores only ids without a true badge. Example: ids [1,2,3] with 2 badged saves [1,3] for
    /// this user. The ?? covers a null result from Get, and other users' entries stay as read.
    /// </summary>
    public void Save(int userId, StoreItemType type, IEnumerable<int> masterGarageItemIds)
    {
        var showNewItems = masterGarageItemIds.Where(x => !Get(type, x));
        switch (type)
        {
            case StoreItemType.Bicycle:
                var bicycleContainerList = BicycleGarageItemDictionary ?? new Dictionary<int, int[]>();
                bicycleContainerList[userId] = showNewItems.ToArray();
                ((IPlayerPrefsRepository)this).Set(BicycleGarageItemDictionaryKey, bicycleContainerList);
                break;
            case StoreItemType.Avatar:
                var avatarContainerList = AvatarGarageItemDictionary ?? new Dictionary<int, int[]>();
                avatarContainerList[userId] = showNewItems.ToArray();
                ((IPlayerPrefsRepository)this).Set(AvatarGarageItemDictionaryKey, avatarContainerList);
                break;
            case StoreItemType.Helmet:
                var helmetContainerList = HelmetGarageItemDictionary ?? new Dictionary<int, int[]>();
                helmetContainerList[userId] = showNewItems.ToArray();
                ((IPlayerPrefsRepository)this).Set(HelmetGarageItemDictionaryKey, helmetContainerList);
                break;
        }
    }

    /// <summary>
    /// Frees the reactive property so its subscribers are released.
    /// </summary>
    public void Dispose()
    {
        m_newGarageItemReactiveProperty.Dispose();
    }
}
