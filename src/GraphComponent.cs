/*
 * Draws a scrolling line chart in a UILineRenderer. Setup lays out a fixed row of evenly spaced
 * points at y 0. The LoopGetData coroutine then samples GetData every timeToLoop seconds and
 * shifts each new value in from one end. Awake must run before Setup, because Setup uses the
 * cached line RectTransform and the gridline list. Subclasses override Start to pick colour and
 * range, GetData to supply values, and CreateAllCol to drop the per-column gridlines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GraphComponent : MonoBehaviour
{
    [SerializeField]
    protected bool isLeftToRight = true;
    [SerializeField]
    protected UILineRenderer line;

    [SerializeField]
    protected Image prefabColline;

    [SerializeField]
    protected Text textBottom;
    [SerializeField]
    protected Text textTop;

    List<GameObject> existingPrefabColline;
    
    protected RectTransform lineTrans;
    protected float timeToLoop = 1;
    protected float col;
    protected float row;
    protected int colFull;

    protected float width;
    protected float height;
    protected float ratioW;
    protected float ratioH;
    protected float minX;
    protected float maxX;
    protected float minY;
    protected float maxY;
    protected virtual void Awake() 
    {
        lineTrans = line.GetComponent<RectTransform>();
        existingPrefabColline = new List<GameObject>();
    }

    protected virtual void Start()
    {
        Setup(22, 0, 10, 0, 100);
        StartCoroutine(LoopGetData());
    }

    /// <summary>
    /// The wait comes before each sample, so the first point appears only after timeToLoop seconds;
    /// the loop has no exit of its own and ends only when Unity stops the coroutine.
    /// </summary>
    protected IEnumerator LoopGetData()
    {
        while(true)
        {
            yield return new WaitForSeconds(timeToLoop);
            var value = GetData();
            if(isLeftToRight)
            {
                AddDataLeftToRight(value);
            }
            else
            {
                AddDataRightToLeft(value);
            }
            
        }
    }

    protected virtual float GetData()
    {
        return UnityEngine.Random.Range(minY, maxY);
    }

    /// <summary>
    /// Example: colX 22, minX 0, minY 0 and maxY 100 on a 440 by 200 rect give ratioW 20 and ratioH
    /// 2, so 23 points sit at x 0, 20 … 440. Each call first destroys the previous gridlines, so
    /// they don't pile up.
    /// </summary>
    public virtual void Setup(int colX, float minX, float maxX, float minY, float maxY)
    {
        if(existingPrefabColline.Count > 0 )
        {
            foreach (var item in existingPrefabColline)
            {
                Destroy(item);
            }
            existingPrefabColline.Clear();
        }
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
        col = colX;
        row =  (maxY - minY);
        width =  lineTrans.rect.width;
        height = lineTrans.rect.height;
        ratioW = width / col;
        ratioH = height / row;
        Debug.LogError(width + "   "+height);
        colFull = (int)col + 1;
        var v2 = new List<Vector2>();
        for (int i = 0; i < colFull; i++)
        {
            Vector2 pos = new Vector2((i - minX) * ratioW , 0);
            v2.Add(pos);
            CreateAllCol(pos);
        }
        line.Points = v2.ToArray();
        textBottom.text = minY.ToString();
        textTop.text = maxY.ToString();
    }

    /// <summary>
    /// Maps a value to a pixel height above the bottom; with the example above, 50 becomes 100.
    /// Values outside minY..maxY are not clamped and land outside the rect.
    /// </summary>
    protected float ProcessAndGetDataVertical(float value)
    {
        return (value - minY) * ratioH;
    }

    /// <summary>
    /// X positions stay fixed and only y values move. The copy runs backwards, so each point takes
    /// its left neighbour's value before that neighbour is overwritten. The rightmost value drops
    /// off and the new one enters at index 0. Points must already be filled by Setup, or indexing 0
    /// throws.
    /// </summary>
    protected virtual void AddDataLeftToRight(float valueY)
    {
        var points = new List<Vector2>(line.Points);
        // dich chuyen
        for (var i = points.Count - 1; i > 0; i--)
        {
            var pos = points[i];
            pos.y = points[i - 1].y;
            points[i] = pos;
        }
        var posZero = points[0];
        posZero.y = ProcessAndGetDataVertical(valueY);
        points[0] = posZero;
        line.Points = points.ToArray();
    }

    /// <summary>
    /// Mirror of AddDataLeftToRight: the loop runs forward so each point takes its right
    /// neighbour's value; the leftmost value is dropped and the new one enters at the last index.
    /// </summary>
    protected virtual void AddDataRightToLeft(float valueY)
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
    /// <summary>
    /// Stretched to the line's full height and recorded, so the next Setup can destroy it.
    /// </summary>
    protected virtual void CreateAllCol(Vector2 pos) 
    {
        var obj = Instantiate(prefabColline, line.transform);
        obj.transform.localPosition = pos;
        var rectObj = obj.GetComponent<RectTransform>();
        rectObj.sizeDelta = new Vector2(rectObj.sizeDelta.x, lineTrans.rect.height);
        existingPrefabColline.Add(obj.gameObject);
    }
    /// <summary>
    /// Passing a null sprite keeps the current sprite.
    /// </summary>
    protected virtual void SettingLine(Color c, float thin = 2, float resolution = 0, Sprite sprite = null)
    {
        line.color = c;
        line.LineThickness = thin;
        line.Resolution = resolution;
        if(sprite)
        {
            line.sprite = sprite;
        }
    }
}
