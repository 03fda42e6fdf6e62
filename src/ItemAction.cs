/// <summary>
/// What an "item" room message says: an item was used, it hit a rider, its effect became active or
/// finished, or a watcher asks the rider to send its running effects again.
/// </summary>
public enum ItemAction
{
    Use,
    Hit,
    Active,
    Finish,
    Sync,
}
