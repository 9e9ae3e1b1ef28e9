/*
 * Plays hunting music while the referenced Tinker is both hunting the player and locked on its
 * target. Otherwise it fades the music out over fadeDuration seconds and then stops it. Start
 * reads the starting volume once, and it is restored after each fade.
 */
using UnityEngine;
public class HuntingMusicController : MonoBehaviour
{
    public AudioSource audioSource;
    public TinkersController Tinker;

    public float fadeDuration = 8f; 
    private float initialVolume; 
    private float elapsedFadeTime; 

    void Start()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>(); 
        }
        initialVolume = audioSource.volume; 
    }

    void Update()
    {
        if (Tinker.bIsHuntingPlayer && Tinker.bTargetLocked)
        {
            PlayHuntingMusic();
        }
        else
        {
            FadeOutAudio();
        }
    }

    void PlayHuntingMusic()
    {
        // A hunt that starts again during the fade brings the music back to its starting volume.
        audioSource.volume = initialVolume;
        elapsedFadeTime = 0f;
        if (!audioSource.isPlaying)
        {
            audioSource.Play(); 
        }
    }

    void FadeOutAudio()
    {
        if (audioSource.isPlaying)
        {
            elapsedFadeTime += Time.deltaTime; 
            // Linear fade from the starting volume: with fadeDuration 8, after 2 seconds the
            // volume is three quarters of it.
            float newVolume = Mathf.Lerp(initialVolume, 0f, elapsedFadeTime / fadeDuration); 
            audioSource.volume = newVolume; 

            if (elapsedFadeTime >= fadeDuration) 
            {
                audioSource.Stop(); 
                audioSource.volume = initialVolume; 
                elapsedFadeTime = 0f; 
            }
        }
    }
}
