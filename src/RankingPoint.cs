/*
 * Holds one ranking-point entry from GetRankingPointRequest: its id, name, point value and icon
 * URL.
 */
using System;

[Serializable]
public class RankingPoint
{
    public int id;
    public string name;
    public int point;
    public string urlIcon;
}
