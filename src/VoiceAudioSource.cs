using UnityEngine;
using UnityEngine.Audio;

public class VoiceAudioSource : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Needs an AudioSource on this object and SoundManager.Instance set by the time Start
        // runs.
        this.GetComponent<AudioSource>().outputAudioMixerGroup = SoundManager.Instance.voiceAudioMixerGroup;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
