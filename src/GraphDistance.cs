/*
 * Lays out a horizontal distance bar. CreateChart reads the box size, computes pixels per distance
 * unit and draws ruler ticks. SetCurrentDistance and CreateRewardItem then place markers by
 * scaling a distance against the stored total. CreateChart must run first, because SetPosition
 * divides by maxDistance.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class GraphDistance : MonoBehaviour
{
    public UILineRenderer lineRenderer;
    public RectTransform rectBox;
    public RectTransform lineRuler;
    public GameObject currentDistance;
    public GameObject rewardItem;
    protected float lengthChart = 1100;
    protected float heightChart = 40;
    protected float ratioW;
    private float maxDistance;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void CreateChart(float longRoad)
    {
        maxDistance = longRoad;
        heightChart = rectBox.rect.height;
        lengthChart = rectBox.rect.width;
        // Example: a 1100-wide box and longRoad 5000 give ratioW 0.22, so distance 1000 lands at x
        // 220.
        ratioW = lengthChart / longRoad;
        CreateLineRuler(longRoad);


    }

    /// <summary>
    /// Makes one tick per 200 units, rounding up (5000 gives 25 ticks, 5100 gives 26). Only every
    /// fifth tick is kept, labelled i*200 (0, 1000, 2000 …). The others are destroyed, and so is a
    /// fifth tick that falls at the last index.
    /// </summary>
    public void CreateLineRuler(float longRoad)
    {
        float step = 200f;
        int num = (int)(longRoad / step);
        if(longRoad % step > 0)
        {
            num +=1;
        }
        for (int i = 0; i < num; i++)
        {
            var ruler = Instantiate(lineRuler, lineRenderer.transform);
            Vector3 pos = Vector3.zero;
            pos.x = i * step *ratioW;
            ruler.localPosition = pos;

            var height = heightChart *0.3f;
            var width = 2;
            var text = ruler.GetComponentInChildren<Text>();
            if(i % 5 == 0)
            {
                height = heightChart *0.5f;
                width = 4;
                if(i < num-1)
                {
                    text.text = ((i*step).ToString());
                }
                else
                {
                    Destroy(ruler.gameObject);
                }
            }
            else
            {
                Destroy(ruler.gameObject);
            }
            var size = ruler.sizeDelta;
            size.y = height;
            size.x = width;
            ruler.sizeDelta = size;
        }
    }

    /// <summary>
    /// Places three reward markers at distances 1000, 2000 and 3000.
    /// </summary>
    public void CreateRewardItem()
    {
        for (int i = 1; i < 4; i++)
        {
            var reward = Instantiate(rewardItem, this.transform);
            reward.SetActive(true);
            SetPosition(1000 * i, reward.transform);
        }
    }

    public void SetCurrentDistance(int distance)
    {
        SetPosition(distance, currentDistance.transform);
    }

    /// <summary>
    /// Example: distance 2500 of maxDistance 5000 on an 1100-wide box gives x 550. Every call,
    /// reward items included, also writes this x into the line's second point and marks the
    /// vertices dirty so the line is redrawn.
    /// </summary>
    private void SetPosition(int distance, Transform item)
    {
        var ratioOfWidth = distance / maxDistance;
        item.localPosition = new Vector3(ratioOfWidth * lengthChart,item.localPosition.y,item.localPosition.z);
        lineRenderer.Points[1].x = item.localPosition.x;
        lineRenderer.SetVerticesDirty();
    }
}
