using UnityEngine;

public class PlayerPlane : MonoBehaviour
{
    public GameObject Plane;
    public BikePlayer bikePlayer;
    // Start is called before the first frame update
    void Start()
    {
        // The plane is shown only on the local player's bike.
        Plane.SetActive(bikePlayer.IsLocal);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
