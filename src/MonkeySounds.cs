/*
 * Each PlayAudio call plays one randomly chosen clip from audioClips on the object's AudioSource,
 * replacing whatever clip was playing.
 */
using UnityEngine;

public class MonkeySounds : MonoBehaviour
{
    public AudioClip[] audioClips;

    private AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        
    }

    public void PlayAudio()
    {
        AudioClip randomAudioClip = audioClips[Random.Range(0, audioClips.Length)];
        audioSource.clip = randomAudioClip;
        audioSource.Play();
    }
}
