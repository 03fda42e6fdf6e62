/*
 * Wraps a FlatBuffers config object together with the display fields of a store item, which are
 * copied from a bicycle, avatar, helmet or special item.
 */
using UnityEngine;
using FlatBuffers;

public class StoreData<T> : ItemDataBase where T:IFlatbufferObject
{
    public int id;
    public readonly T config;
    public string name;
    public string overview;
    public int iconId;
    public string iconUrl;
    public int price;
    /// <summary>
    /// config and isRegister can only be set in constructors, and only the Bicycle and Avatar
    /// constructors set isRegister, so every other item keeps false.
    /// </summary>
    public readonly bool isRegister;
    /// <summary>
    /// This constructor sets only id, config and name; overview and iconUrl stay null, and iconId
    /// and price stay zero.
    /// </summary>
    public StoreData (int id, T data, string name = "") {
        this.id = id;
        this.config = data;
        this.name = name;
    }

    public StoreData(Bicycle bicycle, T config, bool isRegister = false)
    {
        this.config = config;
        id = bicycle.id;
        name = bicycle.name;
        overview = bicycle.overview;
        iconId = bicycle.iconId;
        iconUrl = bicycle.iconUrl;
        price = bicycle.price;
        this.isRegister = isRegister;
    }

    public StoreData(Avatar avatar, T config, bool isRegister = false)
    {
        this.config = config;
        id = avatar.id;
        name = avatar.name;
        overview = avatar.overview;
        iconId = avatar.iconId;
        iconUrl = avatar.iconUrl;
        price = avatar.price;
        this.isRegister = isRegister;
    }

    public StoreData(Helmet helmet, T config)
    {
        this.config = config;
        id = helmet.id;
        name = helmet.name;
        overview = helmet.overview;
        iconId = helmet.iconId;
        iconUrl = helmet.iconUrl;
        price = helmet.price;
    }

    public StoreData(SpecialItem specialItem, T config)
    {
        this.config = config;
        id = specialItem.id;
        name = specialItem.name;
        overview = specialItem.overview;
        iconId = specialItem.iconId;
        iconUrl = specialItem.iconUrl;
        price = specialItem.price;
    }
}
