/*
 * Loads twelve master tables at once through the injected loader set, then copies each loader's
 * container into its public field and sets isLoaded. Each getter looks up a row by id in its
 * container's id dictionary. Before the first Load finishes the fields are null, so every getter
 * returns the struct's default row.
 */
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine;
using WELVOVEX;
using Zenject;

/// <summary>
/// Holds the master tables. Load reads every table through its loader; the getters find a row by
/// id and give a default row, whose IsValid is false, for an id that is not there.
/// </summary>
public class ConfigDataManager
{
    /// <summary>
    /// The loader set Zenject injects through the constructor; each loader's Container is read only
    /// after its LoadAsync has finished.
    /// </summary>
    readonly MasterLoaderInjector m_masterLoaderInjector;

    public MasterCharacterContainer masterCharacterContainer;
    public MasterItemContainer masterItemContainer;
    public MasterItemSkillContainer masterItemSkillContainer;
    public MasterRankContainer masterRankContainer;
    public MasterRankLevelContainer masterRankLevelContainer;
    public MasterStoreBicycleContainer masterStoreBicycleContainer;
    public MasterStoreHelmetContainer masterHelmetStoreContainer;
    public MasterStoreLotteryContainer masterStoreLotteryContainer;
    public MasterStorePointContainer masterStorePointContainer;
    public MasterStoreRewardContainer masterStoreRewardContainer;
    public MasterStoreShirtContainer masterShirtStoreContainer;
    public MasterUserIconContainer masterUserIconContainer;

    /// <summary>
    /// Set only after all twelve fields are assigned. If a load throws, Load stops at WhenAll, so
    /// isLoaded and the fields stay as they were.
    /// </summary>
    public bool isLoaded { get; private set; }

    [Inject]
    public ConfigDataManager(MasterLoaderInjector masterLoaderInjector)
    {
        m_masterLoaderInjector = masterLoaderInjector;
    }

    /// <summary>
    /// Every table loads again on each call, so a call after a catalog update reads the new data.
    /// </summary>
    public async UniTask Load()
    {
        var loader = m_masterLoaderInjector;
        // The twelve loads run together; nothing depends on the order in which they finish,
        // because the containers are read only once all of them are done.
        await UniTask.WhenAll(
            loader.Character.LoadAsync(), loader.Item.LoadAsync(), loader.ItemSkill.LoadAsync(),
            loader.Rank.LoadAsync(), loader.RankLevel.LoadAsync(), loader.StoreBicycle.LoadAsync(),
            loader.StoreHelmet.LoadAsync(), loader.StoreLottery.LoadAsync(), loader.StorePoint.LoadAsync(),
            loader.StoreReward.LoadAsync(), loader.StoreShirt.LoadAsync(), loader.UserIcon.LoadAsync());

        // These assignments come after WhenAll, so a failed load leaves every field on its
        // previous container rather than mixing old and new tables.
        masterCharacterContainer = loader.Character.Container;
        masterItemContainer = loader.Item.Container;
        masterItemSkillContainer = loader.ItemSkill.Container;
        masterRankContainer = loader.Rank.Container;
        masterRankLevelContainer = loader.RankLevel.Container;
        masterStoreBicycleContainer = loader.StoreBicycle.Container;
        masterHelmetStoreContainer = loader.StoreHelmet.Container;
        masterStoreLotteryContainer = loader.StoreLottery.Container;
        masterStorePointContainer = loader.StorePoint.Container;
        masterStoreRewardContainer = loader.StoreReward.Container;
        masterShirtStoreContainer = loader.StoreShirt.Container;
        masterUserIconContainer = loader.UserIcon.Container;
        isLoaded = true;
        // Reads DataLength from four of the freshly assigned containers.
        Debug.Log($"Master data loaded: {masterStoreBicycleContainer.DataLength} bicycles, {masterShirtStoreContainer.DataLength} shirts, {masterHelmetStoreContainer.DataLength} helmets, {masterItemContainer.DataLength} items");
    }

    /// <summary>
    /// The null-conditional operator passes a null dictionary to Find before Load, so the getter
    /// returns the default row instead of throwing.
    /// </summary>
    public MasterStoreBicycle GetMasterBicycleStore(int id) => Find(masterStoreBicycleContainer?.IdIndexer, id);
    public MasterStoreShirt GetMasterStoreShirt(int id) => Find(masterShirtStoreContainer?.IdIndexer, id);
    public MasterStoreHelmet GetMasterStoreHelmet(int id) => Find(masterHelmetStoreContainer?.IdIndexer, id);
    public MasterItem GetMasterItem(int id) => Find(masterItemContainer?.IdIndexer, id);
    public MasterItemSkill GetMasterItemSkill(int id) => Find(masterItemSkillContainer?.IdIndexer, id);
    public MasterStorePoint GetMasterStorePoint(int id) => Find(masterStorePointContainer?.IdIndexer, id);
    public MasterStoreReward GetMasterReward(int id) => Find(masterStoreRewardContainer?.IdIndexer, id);
    public MasterRank GetMasterRank(int id) => Find(masterRankContainer?.IdIndexer, id);
    public MasterRankLevel GetMasterRankLevel(int id) => Find(masterRankLevelContainer?.IdIndexer, id);
    /// <summary>
    /// The user-icon table is looked up through MasterUserIconIdIndexer, not IdIndexer like the
    /// other tables.
    /// </summary>
    public MasterUserIcon GetMasterUserIcon(int id) => Find(masterUserIconContainer?.MasterUserIconIdIndexer, id);

    /// <summary>
    /// The struct constraint makes the fallback a zeroed row rather than null. For example, id 42
    /// missing from the dictionary returns default(T).
    /// </summary>
    static T Find<T>(IReadOnlyDictionary<int, T> indexer, int id) where T : struct
    {
        return indexer != null && indexer.TryGetValue(id, out var row) ? row : default(T);
    }
}
