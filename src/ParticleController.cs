using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ParticleController : MonoBehaviour
{
    [SerializeField] GameObject particlePrefab;
    [SerializeField] Transform parentObject;
    [SerializeField] Button button;

    // Start is called before the first frame update
    void Start()
    {
        if (button != null)
        {
        }
    }

    public void CreateParticleEffect()
    {
        if (particlePrefab != null)
        {
            // The instance is parented to parentObject, then given its world position and
            // rotation, so the prefab's own offset is ignored.
            GameObject particleObject = Instantiate(particlePrefab, parentObject);

            // Đặt vị trí của particle tại vị trí của parentObject
            particleObject.transform.position = parentObject.position;
            particleObject.transform.rotation = parentObject.rotation;

            // Bắt đầu phát particle
            ParticleSystem particleSystem = particleObject.GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                particleSystem.Play();

                // Tự động hủy object sau khi hiệu ứng kết thúc
                StartCoroutine(DestroyParticleAfterLifetime(particleObject, particleSystem.startLifetime));
            }
        }
    }

    /// <summary>
    /// Destroys the instance after one start lifetime. Only instances that have a ParticleSystem
    /// get here, so those without one are never destroyed by this class.
    /// </summary>
    IEnumerator DestroyParticleAfterLifetime(GameObject particleObject, float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        Destroy(particleObject);
    }

}
