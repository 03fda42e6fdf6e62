using System;

/// <summary>
/// A special item the player owns, by id, with the quantity left.
/// </summary>
[Serializable]
public class UserItem
{
    public int id;
    public int quantity;
}
