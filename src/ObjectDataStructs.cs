/*
 * Holds an icon item whose constructor sets only its sprite, and a base record carrying an icon
 * id.
 */
using UnityEngine;

[System.Serializable]
public class ItemDataIcon : ItemDataBase
{
    public string name;
    public Sprite sprite;
    public ItemDataIcon(Sprite icon) {
        sprite = icon;
    }
}

[System.Serializable]
public class BaseData
{
    public int iconId;
}
