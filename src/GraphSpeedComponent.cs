/*
 * Live yellow line graph of the player's speed, sampled every second on a 0–80 scale over 22
 * columns, without gridlines.
 */
using UnityEngine;

public class GraphSpeedComponent : GraphComponent
{
    protected override void Start()
    {
        timeToLoop = 1;
        SettingLine(Color.yellow, 2, 0, null);
        Setup(22, 0, 10, 0, 80);
        StartCoroutine(LoopGetData());
    }

    protected override void CreateAllCol(Vector2 pos)
    {
    }

    protected override float GetData()
    {
        return GameController.playerStats.Speed;
    }
}
