/*
 * Pairs a BaseData payload with an id, name and icon URL; the constructor fixes data and leaves
 * overview unset.
 */
using UnityEngine;

public class GhostData<T>:ItemDataBase where T:BaseData
{
    public int id;
    public readonly T data;
    public string name;
    public string overview;
    public string iconUrl;
    public GhostData(int id, T data, string name = "", string iconUrl = "") {
        this.id = id;
        this.data = data;
        this.name = name;
        this.iconUrl = iconUrl;
    }
}
