/*
 * Draws a finished session as a fixed chart rather than a live one. Start is empty, so no sampling
 * coroutine runs. CreateGraph fills the line from per-second values, one point per 60 samples,
 * with an optional flat average line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class StaticGraph : GraphComponent
{
    [SerializeField]
    private Text txtTitle;
    
    [SerializeField]
    protected UILineRenderer lineAverage;

    protected override void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Example: 600 samples give 10 columns and 11 points. Samples 0, 60 … 540 are pushed in from
    /// the right, so points 1–10 hold them in order and point 0 stays at 0. Values are scaled to a
    /// fixed 0–100 range, and an average of 0 disables the average line.
    /// </summary>
    public void CreateGraph(string title, float[] valuePerSeconds, float average)
    {
        line.Points = null;
        SettingLine(Color.green, 2, 0, null);
        SettingLineAverage(Color.white, 2, 0, null);
        Setup(valuePerSeconds.Length/60, 0, 10, 0, 100);
        if(average != 0)
        {
            lineAverage.Points = line.Points;
        }
        txtTitle.text = title;
        for (int i = 0; i < valuePerSeconds.Length; i+=60)
        {
            AddDataRightToLeft(valuePerSeconds[i]);
            if(average != 0)
            {
                AddDataRightToLeft(average, lineAverage);
            }
        }
    }

    protected void SettingLineAverage(Color c, float thin = 2, float resolution = 0, Sprite sprite = null)
    {
        lineAverage.color = c;
        lineAverage.LineThickness = thin;
        lineAverage.Resolution = resolution;
        if(sprite)
        {
            lineAverage.sprite = sprite;
        }
    }

    /// <summary>
    /// Same shift as the base AddDataRightToLeft, but applied to the given line, so the average
    /// line scrolls in step with the main line on the same vertical scale.
    /// </summary>
    protected void AddDataRightToLeft(float valueY, UILineRenderer line)
    {
        var points = new List<Vector2>(line.Points);
        // dich chuyen
        for (var i = 0; i < points.Count - 1; i++)
        {
            var pos = points[i];
            pos.y = points[i + 1].y;
            points[i] = pos;
        }
        var posZero = points[points.Count - 1];
        posZero.y = ProcessAndGetDataVertical(valueY);
        points[points.Count - 1] = posZero;
        line.Points = points.ToArray();
    }
}
