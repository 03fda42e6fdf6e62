/*
 * Live red line graph of the player's Watt value, sampled every second on a 0–200 scale, without
 * gridlines.
 */
using UnityEngine;

public class GraphCaloComponent : GraphComponent
{

    protected override void Start()
    {
        timeToLoop = 1;
        SettingLine(Color.red, 2, 0, null);
        Setup(22, 0, 10, 0, 200);
        StartCoroutine(LoopGetData());
    }

    protected override void CreateAllCol(Vector2 pos)
    {
    }

    protected override float GetData()
    {
        return GameController.playerStats.Watt;
    }
}
