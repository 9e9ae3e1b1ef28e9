/*
 * Plays a random footstep clip while either movement axis is past 0.1, at most once every
 * timeBetweenFootsteps seconds. It uses the object's AudioSource and adds one if none exists.
 */
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    public AudioClip[] footstepSounds;

    public float timeBetweenFootsteps = 0.5f;

    private AudioSource audioSource;

    private float nextFootstepTime;
    
    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        nextFootstepTime = Time.time;
    }

    void Update()
    {
        float horizontalInput = Input.GetAxis("Horizontal");
        float verticalInput = Input.GetAxis("Vertical");

        if (Mathf.Abs(horizontalInput) > 0.1f || Mathf.Abs(verticalInput) > 0.1f)
        {
            if (Time.time >= nextFootstepTime)
            {
                PlayRandomFootstepSound();

                // The next step is scheduled from the current time, so with 0.5 seconds a held key
                // gives about two steps per second.
                nextFootstepTime = Time.time + timeBetweenFootsteps;
            }
        }
    }

    void PlayRandomFootstepSound()
    {
        if (footstepSounds.Length == 0)
        {
            Debug.LogWarning("No footstep sounds assigned.");
            return;
        }

        int randomIndex = Random.Range(0, footstepSounds.Length);
        AudioClip randomFootstepSound = footstepSounds[randomIndex];

        // PlayOneShot lets a step overlap the previous one instead of cutting it off.
        audioSource.PlayOneShot(randomFootstepSound);
    }
}
