/*
 * Each foot method picks a random clip from FootstepAudioClips and plays it on that foot's own
 * AudioSource.
 */
using UnityEngine;

public class TinkerAudioController : MonoBehaviour
{
    public AudioSource LeftFootAudioSource;
    
    public AudioSource RightFootAudioSource;
    
    [Tooltip("Footstep Audio Clips.\n Due to audio samples a Footstep Ended (\"Foot on Ground\") audio clip is recommended.")]
    public AudioClip[] FootstepAudioClips;
    
    //Use animation event
    public void LeftFootStep()
    {
        LeftFootAudioSource.clip = 
            FootstepAudioClips[Random.Range(0, FootstepAudioClips.Length)];
        
        // Separate sources for each foot let a left step keep playing while the right one starts.
        LeftFootAudioSource.Play();
    }
    
    //Use animation event
    public void RightFootStep()
    {
        RightFootAudioSource.clip = 
            FootstepAudioClips[Random.Range(0, FootstepAudioClips.Length)];
        
        RightFootAudioSource.Play();
    }
}
