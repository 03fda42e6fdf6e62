/// <summary>
/// The kinds of store and garage item that carry "new" badges. The name is part of the badge keys.
/// </summary>
public enum StoreItemType
{
    Bicycle,
    Avatar,
    Helmet,
}
