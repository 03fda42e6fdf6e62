/*
 * Holds one special item from the item requests, with its price, icon, and owner and use statuses
 * kept as raw ints.
 */
using System;

[Serializable]
public class SpecialItem
{
    public int id;
    public string name;
    public string overview;
    public int iconId;
    public string iconUrl;
    public int price;
    public int ownerStatus;
    public int useStatus;
}
