/*
 * Handles "likes" in a shared ride. In RoomManager mode 6, Start shows a like button to everyone
 * except the ride host. Each click sends a LIKE_PLAYER message carrying the host biker's session
 * id. When a like arrives, Play spawns the particle prefab at the host's name background. A
 * coroutine on this component destroys the particle once its start lifetime has passed.
 */
using DG.Tweening;
using jp.co.galvivio.Application.RoomManagement;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShareRideLikeController : MonoBehaviour
{
    [SerializeField] private GameObject particlePrefab;
    [SerializeField] Button btnLike;

    private void Awake()
    {

    }

    void Start()
    {
        if (RoomManager.mode == 6)
        {
            // The button is hidden when the focused ride's hostId equals the local user id, so
            // hosts cannot like themselves.
            btnLike.gameObject.SetActive(!(RuntimeData.currentFocusShareRide.hostId == RuntimeData.user.info.userId));
            btnLike.onClick.AddListener(() =>
            {
                // The host's session id is read when the button is clicked, not when the listener
                // is added.
                RoomManager.Instance.GameRoom.Send(
                    "LIKE_PLAYER",
                    new SessionIdMsg<string>(
                        PlayerManager.Instance.HostBiker.controller.Player.sessionId
                    )
                );
                Debug.Log("Send LIKE_PLAYER");
            });
        }
    }

    public void Play(LikeData likeData)
    {
        // The likeData contents are not used. The effect is parented to the name background's
        // parent, at that background's local position, so it appears where the name is shown.
        Transform parentTransform = PlayerManager.Instance.HostBiker.modelPlayer.BgPlayerName.transform;
        CreateParticleEffect(parentTransform.parent,parentTransform.localPosition);
    }

    public void CreateParticleEffect(Transform parentObject,Vector3 localPosition)
    {
        if (particlePrefab != null)
        {
            // Create a new instance of the particle prefab
            GameObject particleInstance = Instantiate(particlePrefab, parentObject);

            // Set position and rotation
            particleInstance.transform.localPosition = localPosition;
            // The effect's world rotation is copied from the parent, while its position stays
            // local.
            particleInstance.transform.rotation = parentObject.rotation;

            // Play the particle effect
            ParticleSystem particleSystem = particleInstance.GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                particleSystem.Play();
                // Destruction waits for startLifetime seconds. Because it runs as a coroutine on
                // this component, disabling the component stops it.
                StartCoroutine(DestroyParticleAfterLifetime(particleInstance, particleSystem.startLifetime));
            }
        }
    }

    private IEnumerator DestroyParticleAfterLifetime(GameObject particleObject, float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        Destroy(particleObject);
    }
}
