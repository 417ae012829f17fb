using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Runs a mob's pluggable AI: each frame while aiActive, the current state's actions and
/// transitions, then the mob's own DoStuff. It registers with MobStarter, which activates it.
/// </summary>
public class StateController : MonoBehaviour
{
    public State currentState;
    /// <summary>
    /// Transitions that lead here keep the current state.
    /// </summary>
    public State remainState;
    public Transform eyes;
    public BasicMob mob;
    public NavMeshAgent navMeshAgent;
    public List<Transform> wayPointList;
    [System.NonSerialized] public int nextWayPoint;
    [System.NonSerialized] public Transform chaseTarget;
    [System.NonSerialized] public float stateTimeElapsed;
    /// <summary>
    /// Below 0 when no wait is chosen.
    /// </summary>
    [System.NonSerialized] public float timer = -1f;
    [System.NonSerialized] public bool hasCall;
    [System.NonSerialized] public bool aiActive;
    /// <summary>
    /// Shared buffer that the look decisions fill.
    /// </summary>
    public Collider[] colliders = new Collider[10];

    void Awake()
    {
        MobStarter.AddMob(this);
    }

    void Start()
    {
        // The first state is entered here, so its speed and stopping distance apply too.
        currentState.OnEnterState(this);
    }

    void Update()
    {
        if (aiActive)
        {
            currentState.UpdateState(this);
            mob.DoStuff();
        }
    }

    /// <summary>
    /// The agent is turned off with the AI, so physics can move the mob meanwhile.
    /// </summary>
    public void SetupAI(bool aiActivation)
    {
        aiActive = aiActivation;
        navMeshAgent.enabled = aiActivation;
    }

    public void StopAI()
    {
        SetupAI(false);
    }

    public void RestartAI()
    {
        SetupAI(true);
    }

    /// <summary>
    /// Returns false and does nothing for the remain state. Otherwise the old state's exit actions
    /// run, the countdown restarts and the new state is entered.
    /// </summary>
    public bool TransitionToState(State nextState)
    {
        if (nextState == remainState)
        {
            return false;
        }

        currentState.DoExitActions(this);
        OnExitState();
        currentState = nextState;
        currentState.OnEnterState(this);
        return true;
    }

    /// <summary>
    /// Adds this frame's time to stateTimeElapsed, so each call in a frame counts it again.
    /// </summary>
    public bool CheckIfCountDownElapsed(float duration)
    {
        stateTimeElapsed += Time.deltaTime;
        return stateTimeElapsed >= duration;
    }

    void OnExitState()
    {
        stateTimeElapsed = 0;
    }
}
