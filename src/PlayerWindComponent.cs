/*
 * Drives the wind particle effect's simulation speed from the biker's speed, taking 70 as normal
 * speed and capping the result at 3.5. For example, a speed of 140 gives 2.0, and 300 gives about
 * 4.29, which is capped to 3.5.
 */
using UnityEngine;

public class PlayerWindComponent : MonoBehaviour {
    [SerializeField] private ParticleSystem wind1;
    private const float speedAnimationNormal = 70f;

    private BikePlayer biker;
    void Awake() {
        biker = GetComponent<BikePlayer>();
    }

    // Start is called before the first frame update
    void Start() {

    }
    void Update() {
        if (biker) {
            ChangeSpeedWind(biker.Speed / speedAnimationNormal);
        }
    }
    private void ChangeSpeedWind(float speed) {
        if (speed >= 3.5f) {
            speed = 3.5f;
        }
        if(wind1) {
            var main = wind1.main;
            main.simulationSpeed = speed;
        }
    }

    /// <summary>
    /// Shows or hides the whole wind object; Update keeps setting the speed either way.
    /// </summary>
    public void EnableEffect(bool enable) {
        wind1.gameObject.SetActive(enable);
    }
}
