/*
 * Drives the Tinker enemy with a state machine over a NavMeshAgent. It idles for two seconds,
 * patrols to a random patrol point, and hunts a target that it sees through a box cast or that
 * StartHunt hands in. Each physics step first returns it to idle when a patrol ends, then runs the
 * vision trace and hunt logic. While bTargetLocked is set, it keeps chasing the target's current
 * position until TargetLock clears both the target and the lock. Reaching the player within 2
 * units triggers the jump scare and deactivates the Tinker; reaching any other target sends it
 * back to idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TinkersController : MonoBehaviour
{
    private Animator _Animator;
    
    private NavMeshAgent _NavMeshAgent;
    
    private GameObject[] PatrolPoints;
    
    private GameObject LastUsedPatrolPoint;

    /// <summary>
    /// The object being hunted; StartHunt sets it, and only TargetLock clears it.
    /// </summary>
    private GameObject Target;

    private ETinkerState State = ETinkerState.None;
    
    /* Line of Sight */
    
    [Header("Line of Sight:")]
    
    [Tooltip("The Origin GameObject from where the line of sight is projected from.")]
    public GameObject LineOfSightOrigin;
    
    [Tooltip("The layer in which Tinker traces for.")]
    public LayerMask LineOfSightLayer;
    
    [Tooltip("How large the line of sight Cube Trace is.")]
    public Vector3 LineOfSightBoxSize;
    
    [Tooltip("How far Tinker can see.")]
    public float VisionDistance = 10f;
    
    /* Movement */
    
    [Header("Movement Speed")]
    
    [Tooltip("How fast Tinker moves when patrolling.")]
    public float PatrolSpeed = 1.25f;
    
    [Tooltip("How fast Tinker moves when hunting.")]
    public float HuntSpeed = 3.7f;
    
    /*Hunt*/
    
    [Header("Hunting:")]
    
    [Tooltip("How long Tinker stays locked onto his target, regardless of if it can be seen or not.")]
    public float TargetLockTime = 3f;
    
    /// <summary>
    /// HuntingMusicController reads this together with bIsHuntingPlayer to decide when the hunting
    /// music plays.
    /// </summary>
    public bool bTargetLocked;

    public bool bIsHuntingPlayer;

    [Header("Audio:")]
    public AudioSource HuntingAudioSource;

    void Start()
    {
        _Animator = GetComponentInChildren<Animator>();
        if (!_Animator) { Debug.LogError("No AnimatorController comp on " + name); }
        
        _NavMeshAgent = GetComponent<NavMeshAgent>();
        if (!_NavMeshAgent) { Debug.LogError("No NavMeshAgent comp on " + name); }
        
        PatrolPoints = GameObject.FindGameObjectsWithTag("PatrolPoint");
        if (PatrolPoints.Length == 0) { Debug.LogError("Please add Patrol Points! Tinkers can't move without them!"); }
    
        if (!LineOfSightOrigin) { Debug.LogError("Please set LineOfSightOrigin with a valid reference! Tinker can't see without it!"); }
        
        SetState(ETinkerState.Idle);
    }

    private void FixedUpdate()
    {
        // Patrol runs before hunt, so a sighting in the same step overrides the patrol-to-idle
        // switch and its Idle timer.
        PatrolUpdate();
        HuntUpdate();
    }
    
    private void PatrolUpdate()
    {
        // Idle State
        if (State == ETinkerState.Patrolling && _NavMeshAgent.remainingDistance == 0) {
            SetState(ETinkerState.Idle);
        }
    }
    
    private void HuntUpdate()
    {
        
        if (!LineOfSightOrigin) { return; }

        // A sighting restarts the hunt, including the lock timer, on every physics step it holds,
        // so the lock only counts down once the target is out of view.
        GameObject VisionTraceResult = VisionTrace(LineOfSightOrigin);

        if (VisionTraceResult != null) {
            StartHunt(VisionTraceResult);
        }
        
        // End Hunt if destination reached
        if (State == ETinkerState.Hunting && Target == null && _NavMeshAgent.remainingDistance == 0) {
            SetState(ETinkerState.Idle);
            bIsHuntingPlayer = false;
        }

        // Within 2 units of a live target, the player case ends in the jump scare and any other
        // target ends the hunt.
        if (State == ETinkerState.Hunting && Target && _NavMeshAgent.remainingDistance <= 2f)
        {
            // The lock timer stops first, so the Idle timer that SetState starts below still runs.
            StopAllCoroutines();
            if (bIsHuntingPlayer)
            {
                JumpScareController.StartJumpScare();
                // Deactivating the object also stops its coroutines and physics updates.
                gameObject.SetActive(false);
            }
            else 
            {
                SetState(ETinkerState.Idle);
                _NavMeshAgent.ResetPath();
            }

            bTargetLocked = false;
        }
        
        /* While locked, keep following the target even when it can't be seen */
        if (bTargetLocked) {
            // Target is still set here, because TargetLock clears it together with bTargetLocked.
            _NavMeshAgent.SetDestination(Target.transform.position);
        }
    }

    private void SetState(ETinkerState NewState)
    {
        // Same-state requests do nothing, so repeated StartHunt calls while hunting only replace
        // Target and the timer without replaying the hunting audio.
        if (State == NewState) { return; }

        State = NewState;

        switch (NewState)
        {
            case ETinkerState.Idle:
                _Animator.SetTrigger("bIsIdle");
                _Animator.ResetTrigger("bIsWalking");
                _Animator.ResetTrigger("bIsRunning");
                StartCoroutine(Idle());
                break;

            case ETinkerState.Patrolling:
                // Patrolling always picks a fresh point, unlike the monkey, which keeps an
                // unfinished destination.
                _NavMeshAgent.SetDestination(GetRandomPatrolPointLocation());
                _Animator.SetTrigger("bIsWalking");
                _Animator.ResetTrigger("bIsIdle");
                _Animator.ResetTrigger("bIsRunning");
                _NavMeshAgent.speed = PatrolSpeed;
                break;

            case ETinkerState.Hunting:
                _NavMeshAgent.SetDestination(Target.transform.position);   
                _NavMeshAgent.speed = HuntSpeed;
                _Animator.SetTrigger("bIsRunning");
                _Animator.ResetTrigger("bIsIdle");
                _Animator.ResetTrigger("bIsWalking");

                HuntingAudioSource.Play();
                break;
        }
    }

    /* Public so other objects can send Tinker hunting towards them */
    public void StartHunt(GameObject NewTarget)
    {
        Target = NewTarget;
        SetState(ETinkerState.Hunting);
        // Cancels a pending Idle timer and any earlier lock timer before a new lock starts.
        StopAllCoroutines();

        if(NewTarget.CompareTag("Player")) {
            bIsHuntingPlayer = true;
        }
        else
        {
            bIsHuntingPlayer = false;
        }

        // With a TargetLockTime of 0 or less no lock starts, so the Tinker heads once to where the
        // target stood and Target stays set.
        if (TargetLockTime > 0)
        {
            bTargetLocked = true;
            StartCoroutine(TargetLock());
        }
    }

    private GameObject VisionTrace(GameObject Bone)
    {
        // First trace with a Box Trace as a slightly larger area for detection.
        // Then a LineTrace to check that nothing blocks the view of the object that was hit.
        if (Physics.BoxCast(LineOfSightOrigin.transform.position, LineOfSightBoxSize / 2, LineOfSightOrigin.transform.forward, out RaycastHit hit, transform.rotation, VisionDistance, LineOfSightLayer))
        {
            // A linecast to the hit object's pivot against all layers; the object counts as seen
            // only when that first hit is the same object, so anything in between blocks vision.
            if(Physics.Linecast(LineOfSightOrigin.transform.position, hit.transform.position, out RaycastHit linehit)){
                if(linehit.transform.gameObject == hit.transform.gameObject){
                    return linehit.transform.gameObject;
                }
            }
        }
        return null;
    }

    private Vector3 GetRandomPatrolPointLocation()
    {
        GameObject PatrolPoint = PatrolPoints[Random.Range(0, PatrolPoints.Length)];
        Vector3 Location = new Vector3(PatrolPoint.transform.position.x, transform.position.y, PatrolPoint.transform.position.z);

        // Don't pick the last used patrol point
        if (PatrolPoint == LastUsedPatrolPoint)
        {
            while (PatrolPoint == LastUsedPatrolPoint && PatrolPoints.Length > 1)
            {
                PatrolPoint = PatrolPoints[Random.Range(0, PatrolPoints.Length)];
                Location = new Vector3(PatrolPoint.transform.position.x, transform.position.y, PatrolPoint.transform.position.z);
            }
        }

        LastUsedPatrolPoint = PatrolPoint;
        return Location;
    }
    
    private IEnumerator Idle()
    {
        yield return new WaitForSeconds(2.0f);
        SetState(ETinkerState.Patrolling);
    }
    private IEnumerator TargetLock()
    {
        // Player targets stay locked for TargetLockTime (3 by default); any other target stays
        // locked for 15 seconds.
        yield return new WaitForSeconds(bIsHuntingPlayer ? TargetLockTime : 15f);
        Target = null;
        bTargetLocked = false;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // Touching the player starts a hunt unless a hunt against the player is already under way,
        // in which case it would only reset the lock.
        if(other.CompareTag("Player") && !bIsHuntingPlayer) {
            StartHunt(other.gameObject);
        }
    }
}
