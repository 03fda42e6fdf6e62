/*
 * Exposes a reactive flag, its current value, and a flag per item type and id.
 */
using WELVOVEX;

public interface IReadOnlyStoreStatusRepository
{
    IReadOnlyReactiveProperty<bool> NewStoreItemReactiveProperty { get; }

    bool HasNewStoreItem { get; }

    bool Get(StoreItemType type, int masterStoreItemId);
}
