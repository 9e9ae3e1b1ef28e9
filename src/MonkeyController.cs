/*
 * Runs a patrol-and-alert loop on a NavMeshAgent: idle for two seconds, walk slowly to a random
 * patrol point, then go idle again on arrival. When the player enters its trigger, it becomes
 * alarmed, stops moving, and sends the Tinker to hunt this object. After two seconds it returns to
 * idle or patrol. SetState is the one place that changes State, sets the animator triggers and
 * starts the timing coroutines, and it ignores a request for the current state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class MonkeyController : MonoBehaviour
{
    private Animator _Animator;
    private NavMeshAgent _NavMeshAgent;

    private GameObject[] PatrolPoints;
    private GameObject LastUsedPatrolPoint;

    /// <summary>
    /// Starts at None so that SetState's same-state check does not ignore the Idle request in
    /// Start.
    /// </summary>
    private EMonkeyState State = EMonkeyState.None;

    void Start()
    {
        _Animator = GetComponentInChildren<Animator>();
        if (!_Animator) { Debug.LogError("No AnimatorController comp on " + name); }

        _NavMeshAgent = GetComponent<NavMeshAgent>();
        if (!_NavMeshAgent) { Debug.LogError("No NavMeshAgent comp on " + name); }

        PatrolPoints = GameObject.FindGameObjectsWithTag("PatrolPoint");
        if (PatrolPoints.Length == 0) { Debug.LogError("Please add Patrol Points! Tinkers can't move without them!"); }

        SetState(EMonkeyState.Idle);
    }

    private void FixedUpdate()
    {
        // Patrol Update
        if (State == EMonkeyState.Patrolling && _NavMeshAgent.remainingDistance == 0)
        {
            SetState(EMonkeyState.Idle);
        }
    }

    private void SetState(EMonkeyState NewState)
    {
        if (State == NewState) { return; }

        State = NewState;

        switch (NewState)
        {
            case EMonkeyState.Idle:
                _Animator.SetTrigger("bIsIdle");
                _Animator.ResetTrigger("bIsWalking");
                _Animator.ResetTrigger("bIsAlert");
                StartCoroutine(Idle());
                break;

            case EMonkeyState.Patrolling:
                // A new destination is picked only when the previous one is reached, so after an
                // alarm cuts a walk short the monkey resumes its old destination.
                if (_NavMeshAgent.remainingDistance == 0)
                {
                    _NavMeshAgent.SetDestination(GetRandomPatrolPointLocation());
                }
                _Animator.SetTrigger("bIsWalking");
                _Animator.ResetTrigger("bIsIdle");
                _Animator.ResetTrigger("bIsAlert");
                // Also restores movement after the Alarmed state set the speed to 0.
                _NavMeshAgent.speed = 0.45f; 
                break;

            case EMonkeyState.Alarmed:
                _Animator.SetTrigger("bIsAlert");
                _Animator.ResetTrigger("bIsIdle");
                _Animator.ResetTrigger("bIsWalking");
                // A running Idle timer stops, so it can't end the alert early.
                StopAllCoroutines();
                StartCoroutine(Alarmed());

                _NavMeshAgent.speed = 0; 

                // Looks up the object tagged Tinker on each alarm and sends it to hunt this
                // monkey.
                TinkersController tinkerController = GameObject.FindGameObjectWithTag("Tinker").GetComponent<TinkersController>();
                if (tinkerController)
                {
                    tinkerController.StartHunt(gameObject);
                }
                break;
        }
    }
    

    private Vector3 GetRandomPatrolPointLocation()
    {
        GameObject PatrolPoint = PatrolPoints[Random.Range(0, PatrolPoints.Length)];
        // Keeps the monkey's own height and takes only the point's x and z.
        Vector3 Location = new Vector3(PatrolPoint.transform.position.x, transform.position.y, PatrolPoint.transform.position.z);

        // Don't pick the last used patrol point
        if (PatrolPoint == LastUsedPatrolPoint)
        {
            // Rerolls until a different point comes up; with a single patrol point the loop is
            // skipped and that point is reused.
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
        SetState(EMonkeyState.Patrolling);
    }
    private IEnumerator Alarmed()
    {
        yield return new WaitForSeconds(2.0f);
        // Go idle if the destination is reached, otherwise keep patrolling
        if(_NavMeshAgent.remainingDistance == 0)
            SetState(EMonkeyState.Idle);
        else
            SetState(EMonkeyState.Patrolling);
    }
    private void OnTriggerEnter(Collider other)
    {

        // The Alarmed check stops repeated trigger entries during an alert from restarting the
        // timer and calling the Tinker again.
        if (State != EMonkeyState.Alarmed && other.CompareTag("Player"))
        {
            SetState(EMonkeyState.Alarmed);
        }
    }
    
}
