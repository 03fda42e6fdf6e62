/*
 * Exposes a reactive flag, its current value, and a flag per item type and id.
 */
using WELVOVEX;

public interface IReadOnlyGarageStatusRepository
{
    IReadOnlyReactiveProperty<bool> NewGarageItemReactiveProperty { get; }

    bool HasNewGarageItem { get; }

    bool Get(StoreItemType type, int masterGarageItemId);
}
