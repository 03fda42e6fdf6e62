/// <summary>
/// A skill whose state watchers mirror: Active and Deactive switch it, SyncItem sends it again.
/// </summary>
public interface IItemSyncable
{
    void SyncItem();

    void Active();

    void Deactive();
}
