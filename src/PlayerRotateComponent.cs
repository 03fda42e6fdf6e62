using UnityEngine;

/// <summary>
/// Caches the BikePlayer on the same GameObject; per-frame work runs only when it is present.
/// </summary>
public class PlayerRotateComponent : MonoBehaviour {
    private BikePlayer biker;
    void Awake() {
        biker = GetComponent<BikePlayer>();
    }

    // Start is called before the first frame update
    void Start() {

    }
    void Update() {
        ChangeSpeedWind();
    }
    private void ChangeSpeedWind() {
        if (biker) {
        }
    }
}
