using UnityEngine;
using UnityEngine.UI;
public class WavecircleCustom : MonoBehaviour
{
    //Set data
    public float minValue;
    public float maxValue = 100;
    public string backText = "";
    //______________________________________
    //Use for test
    [Header("Use for test")]
    public bool isTest=true;
    public float timeMax = 0.1f;
    private float time, no1;
    //_______________________________________
    //Use Reference
    public Transform wave,s,e;
    public Text theText;




	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        //For Test Data
        if (isTest)
        {
            time += Time.deltaTime;
            // The test counter climbs by 1 every timeMax seconds and wraps to 0 once it passes
            // 100.
            if (time>timeMax)
            {
                no1++;
                time = 0;
                if (no1 > 100)
                {
                    no1 = 0;
                }
            }
            UpdateData(no1);
        }

		
	}
    public void SetData(float minValue, float maxValue) {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }
    public void UpdateData(float f) {
        //For Display "Wave-circle"
        float a= f> minValue ? (f - minValue) / (maxValue-minValue) : 0;
        wave.position = s.position + (e.position - s.position) * a;
        //For Display text
        theText.text =  Mathf.RoundToInt(f).ToString() + backText;
    }
}
