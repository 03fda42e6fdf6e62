using System.Collections.Generic;
using System.Linq;
using WELVOVEX;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the store's "new" badges in PlayerPrefs, as GarageNewStatusRepository does for the garage:
/// a bool per item, a summary flag per category, and a container of the item ids already seen.
/// Containers are also saved per user id so that they survive DeleteData.
/// </summary>
public class StoreNewStatusRepository : PlayerPrefsRepository, IReadOnlyStoreStatusRepository, System.IDisposable, IRestorable
{
    static readonly StoreItemType[] Types = { StoreItemType.Bicycle, StoreItemType.Avatar, StoreItemType.Helmet };

    [Inject] readonly ConfigDataManager m_configDataManager;

    readonly ReactiveProperty<bool> m_newStoreItemReactiveProperty = new ReactiveProperty<bool>();
    readonly Dictionary<StoreItemType, string> m_backupStrings = new Dictionary<StoreItemType, string>();

    public IReadOnlyReactiveProperty<bool> NewStoreItemReactiveProperty => m_newStoreItemReactiveProperty;

    // For example Bicycle gives "HasBicycleNewStoreItem", "BicycleStoreItemContainer" and, per
    // user, "BicycleStoreItemContainerList"; the badge of bicycle 7 is "BicycleStoreItemNewBadge7".
    static string FlagKey(StoreItemType type) => string.Format("Has{0}NewStoreItem", type);
    static string ContainerKey(StoreItemType type) => string.Format("{0}StoreItemContainer", type);
    static string DictionaryKey(StoreItemType type) => string.Format("{0}StoreItemContainerList", type);
    static string ConvertToKey(StoreItemType type, int masterStoreItemId) => string.Format("{0}StoreItemNewBadge{1}", type, masterStoreItemId);

    int[] GetContainer(StoreItemType type) => ((IReadOnlyPlayerPrefsRepository)this).Get<int[]>(ContainerKey(type), "[]");
    void SetContainer(StoreItemType type, int[] ids) => ((IPlayerPrefsRepository)this).Set(ContainerKey(type), ids);
    Dictionary<int, int[]> GetDictionary(StoreItemType type) => ((IReadOnlyPlayerPrefsRepository)this).Get<Dictionary<int, int[]>>(DictionaryKey(type), "{}");

    public bool HasBicycleNewStoreItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(FlagKey(StoreItemType.Bicycle), false);
    public bool HasAvatarNewStoreItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(FlagKey(StoreItemType.Avatar), false);
    public bool HasHelmetNewStoreItem => ((IReadOnlyPlayerPrefsRepository)this).GetBool(FlagKey(StoreItemType.Helmet), false);

    /// <summary>
    /// Reading this pushes the result into the reactive property.
    /// </summary>
    public bool HasNewStoreItem
    {
        get
        {
            var hasNewStoreItem = HasBicycleNewStoreItem || HasAvatarNewStoreItem || HasHelmetNewStoreItem;
            m_newStoreItemReactiveProperty.Value = hasNewStoreItem;
            return hasNewStoreItem;
        }
    }

    /// <summary>
    /// Restores this user's saved containers when none is stored (after DeleteData): every badge is
    /// wiped first, and CheckStatus flags again what the saved container lacks.
    /// </summary>
    public void Load(int userId)
    {
        foreach (var type in Types)
        {
            if (PlayerPrefs.HasKey(ContainerKey(type)) || !GetDictionary(type).TryGetValue(userId, out var savedContainer))
            {
                continue;
            }

            foreach (var id in MasterIds(type))
            {
                Delete(type, id);
            }

            SetContainer(type, savedContainer);
        }
    }

    /// <summary>
    /// Items of the store lists that are not in the container get a badge. Items that master data
    /// no longer has, or hides, lose theirs.
    /// </summary>
    public void CheckStatus()
    {
        foreach (var type in Types)
        {
            var container = GetContainer(type);
            foreach (var id in StoreIds(type))
            {
                if (!IsShown(type, id))
                {
                    Delete(type, id);
                }
                else if (!container.Contains(id))
                {
                    Set(type, id, true);
                }
            }
        }

        var _ = HasNewStoreItem;
    }

    public bool Get(StoreItemType type, int masterStoreItemId)
    {
        return ((IReadOnlyPlayerPrefsRepository)this).GetBool(ConvertToKey(type, masterStoreItemId), false);
    }

    /// <summary>
    /// Setting a badge raises its category flag; clearing one leaves the flag to ResetIfNeeded.
    /// </summary>
    public void Set(StoreItemType type, int masterStoreItemId, bool isNew)
    {
        ((IPlayerPrefsRepository)this).SetBool(ConvertToKey(type, masterStoreItemId), isNew);
        if (isNew)
        {
            ((IPlayerPrefsRepository)this).SetBool(FlagKey(type), true);
        }
    }

    public void Delete(StoreItemType type, int masterStoreItemId)
    {
        var key = ConvertToKey(type, masterStoreItemId);
        if (PlayerPrefs.HasKey(key)) PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// The category flag is cleared when none of the ids has a badge; the ids become the
    /// container, so they are not flagged again.
    /// </summary>
    public void ResetIfNeeded(StoreItemType type, IEnumerable<int> masterStoreItemIds)
    {
        var ids = masterStoreItemIds?.ToArray() ?? new int[0];
        if (ids.All(x => !Get(type, x)))
        {
            ((IPlayerPrefsRepository)this).SetBool(FlagKey(type), false);
        }

        SetContainer(type, ids);
    }

    /// <summary>
    /// Stores, for this user, the ids without a badge; Load brings them back as the container.
    /// </summary>
    public void Save(int userId, StoreItemType type, IEnumerable<int> masterStoreItemIds)
    {
        if (masterStoreItemIds == null)
        {
            return;
        }

        var containerList = GetDictionary(type) ?? new Dictionary<int, int[]>();
        containerList[userId] = masterStoreItemIds.Where(x => !Get(type, x)).ToArray();
        ((IPlayerPrefsRepository)this).Set(DictionaryKey(type), containerList);
    }

    public void Backup()
    {
        foreach (var type in Types)
        {
            m_backupStrings[type] = PlayerPrefs.GetString(DictionaryKey(type), "{}");
        }
    }

    public void Restore()
    {
        foreach (var backup in m_backupStrings)
        {
            PlayerPrefs.SetString(DictionaryKey(backup.Key), backup.Value);
        }
    }

    /// <summary>
    /// The per-user dictionaries and the per-item badges stay, so Load can restore the containers.
    /// </summary>
    public void DeleteData()
    {
        foreach (var type in Types)
        {
            PlayerPrefs.DeleteKey(ContainerKey(type));
            PlayerPrefs.DeleteKey(FlagKey(type));
        }
    }

    public void Dispose()
    {
        m_newStoreItemReactiveProperty.Dispose();
    }

    IEnumerable<int> StoreIds(StoreItemType type)
    {
        switch (type)
        {
            case StoreItemType.Bicycle: return RuntimeData.bicycleStores?.Select(x => x.id) ?? Enumerable.Empty<int>();
            case StoreItemType.Avatar: return RuntimeData.avatarStores?.Select(x => x.id) ?? Enumerable.Empty<int>();
            default: return RuntimeData.helmetStores?.Select(x => x.id) ?? Enumerable.Empty<int>();
        }
    }

    IEnumerable<int> MasterIds(StoreItemType type)
    {
        switch (type)
        {
            case StoreItemType.Bicycle: return m_configDataManager.masterStoreBicycleContainer?.DataList.Select(x => x.Id) ?? Enumerable.Empty<int>();
            case StoreItemType.Avatar: return m_configDataManager.masterShirtStoreContainer?.DataList.Select(x => x.Id) ?? Enumerable.Empty<int>();
            default: return m_configDataManager.masterHelmetStoreContainer?.DataList.Select(x => x.Id) ?? Enumerable.Empty<int>();
        }
    }

    bool IsShown(StoreItemType type, int id)
    {
        switch (type)
        {
            case StoreItemType.Bicycle: { var row = m_configDataManager.GetMasterBicycleStore(id); return row.IsValid && !row.IsHide; }
            case StoreItemType.Avatar: { var row = m_configDataManager.GetMasterStoreShirt(id); return row.IsValid && !row.IsHide; }
            default: { var row = m_configDataManager.GetMasterStoreHelmet(id); return row.IsValid && !row.IsHide; }
        }
    }
}
