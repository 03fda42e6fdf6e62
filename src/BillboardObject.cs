using UnityEngine;

public class BillboardObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Forward points away from the camera. Roll is then zeroed so the object stays upright.
        transform.forward = -(Camera.main.transform.position - transform.position).normalized;
        Vector3 angles = transform.localRotation.eulerAngles;
        angles.z = 0;
        transform.localRotation = Quaternion.Euler(angles);
    }
}
