/*
 * Gathers the twelve master data loaders that Zenject injects. Each one is exposed both through
 * its own typed property and through InjectedLoaders, a single list whose elements are typed as
 * MasterAssetLoader. Code that treats loaders uniformly can walk the list, while code that needs a
 * particular container type reads the matching property. Both views hold the same instances.
 */
namespace WELVOVEX
{

using global::System.Collections.Generic;

public class MasterLoaderInjector : IMasterLoaderInjector
{
	/// <summary>
	/// Ordered as the constructor parameters. A loader added to the class needs an entry here as
	/// well as its own property, or callers that walk the list will skip it.
	/// </summary>
	public IReadOnlyList<MasterAssetLoader> InjectedLoaders { get; }

	public MasterAssetLoader<MasterCharacterContainer> Character { get; }
	public MasterAssetLoader<MasterItemContainer> Item { get; }
	public MasterAssetLoader<MasterItemSkillContainer> ItemSkill { get; }
	public MasterAssetLoader<MasterRankContainer> Rank { get; }
	public MasterAssetLoader<MasterRankLevelContainer> RankLevel { get; }
	public MasterAssetLoader<MasterStoreBicycleContainer> StoreBicycle { get; }
	public MasterAssetLoader<MasterStoreHelmetContainer> StoreHelmet { get; }
	public MasterAssetLoader<MasterStoreLotteryContainer> StoreLottery { get; }
	public MasterAssetLoader<MasterStorePointContainer> StorePoint { get; }
	public MasterAssetLoader<MasterStoreRewardContainer> StoreReward { get; }
	public MasterAssetLoader<MasterStoreShirtContainer> StoreShirt { get; }
	public MasterAssetLoader<MasterUserIconContainer> UserIcon { get; }

	/// <summary>
	/// Zenject calls this constructor and resolves each parameter from its bindings, so every one
	/// of these loader types has to be bound in the container.
	/// </summary>
	[global::Zenject.Inject]
	public MasterLoaderInjector(
		MasterAssetLoader<MasterCharacterContainer> masterCharacterLoader,
		MasterAssetLoader<MasterItemContainer> masterItemLoader,
		MasterAssetLoader<MasterItemSkillContainer> masterItemSkillLoader,
		MasterAssetLoader<MasterRankContainer> masterRankLoader,
		MasterAssetLoader<MasterRankLevelContainer> masterRankLevelLoader,
		MasterAssetLoader<MasterStoreBicycleContainer> masterStoreBicycleLoader,
		MasterAssetLoader<MasterStoreHelmetContainer> masterStoreHelmetLoader,
		MasterAssetLoader<MasterStoreLotteryContainer> masterStoreLotteryLoader,
		MasterAssetLoader<MasterStorePointContainer> masterStorePointLoader,
		MasterAssetLoader<MasterStoreRewardContainer> masterStoreRewardLoader,
		MasterAssetLoader<MasterStoreShirtContainer> masterStoreShirtLoader,
		MasterAssetLoader<MasterUserIconContainer> masterUserIconLoader)
	{
		// Each generic loader is stored here as a MasterAssetLoader, the element type the list
		// exposes, in the same order as the parameters.
		InjectedLoaders = new MasterAssetLoader[]
		{
			masterCharacterLoader,
			masterItemLoader,
			masterItemSkillLoader,
			masterRankLoader,
			masterRankLevelLoader,
			masterStoreBicycleLoader,
			masterStoreHelmetLoader,
			masterStoreLotteryLoader,
			masterStorePointLoader,
			masterStoreRewardLoader,
			masterStoreShirtLoader,
			masterUserIconLoader,
		};

		Character = masterCharacterLoader;
		Item = masterItemLoader;
		ItemSkill = masterItemSkillLoader;
		Rank = masterRankLoader;
		RankLevel = masterRankLevelLoader;
		StoreBicycle = masterStoreBicycleLoader;
		StoreHelmet = masterStoreHelmetLoader;
		StoreLottery = masterStoreLotteryLoader;
		StorePoint = masterStorePointLoader;
		StoreReward = masterStoreRewardLoader;
		StoreShirt = masterStoreShirtLoader;
		UserIcon = masterUserIconLoader;
	}
}

} // namespace WELVOVEX
