/*
 * Serializable list item data carrying a course name and a sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemDataCourse : ItemDataBase
{
    public string name;
    public Sprite sprite;
    public ItemDataCourse()
    {
    }
}
