/*
 * Holds one ranking-point condition with its type, description, completion threshold and reward,
 * all filled from JSON by name.
 */
using System;

[Serializable]
public class RankingPointConditionModel
{
    public int id;
    public int type;
    public string description;
    public int completeCondition;
    public int reward;
}
