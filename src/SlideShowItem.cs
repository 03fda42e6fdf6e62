using UnityEngine;

/// <summary>
/// Has no logic; both Unity callbacks are empty.
/// </summary>
public class SlideShowItem : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
