/*
 * One AI state. Each update runs its actions and then its transitions, in array order, and the
 * first transition the controller accepts ends the check. Entering the state sets the agent's
 * speed and stopping distance and halts it in place before the enter actions run.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/State")]
public class State : ScriptableObject
{
    public Color sceneGizmoColor = Color.grey;
    public ActionState[] actions;
    public Transition[] transitions;
    [Range(0.2f, 10f)]
    public float speedMultiplier = 1f;
    [Range(0f, 5f)]
    public float stoppingDistance;
    public ActionState[] enterAction;
    public ActionState[] exitActions;

    public void UpdateState(StateController controller)
    {
        DoActions(controller);
        CheckTransitions(controller);
    }

    private void DoActions(StateController controller)
    {
        for (int i = 0; i < actions.Length; i++)
        {
            if (actions[i])
            {
                actions[i].Act(controller);
            }
        }
    }

    private void CheckTransitions(StateController controller)
    {
        for (int i = 0; i < transitions.Length; i++)
        {
            if(transitions[i].decision)
            {
                // Decide runs even when the resulting transition is rejected, so a decision that
                // clears a flag on read still consumes it.
                bool decisionSucceeded = transitions[i].decision.Decide(controller);

                if (controller.TransitionToState(decisionSucceeded ? transitions[i].trueState : transitions[i].falseState))
                {
                    break;
                }
            }
        }
    }

    public void DoExitActions(StateController controller)
    {
        for (int i = 0; i < exitActions.Length; i++)
        {
            if(exitActions[i])
            {
                exitActions[i].Act(controller);
            }
        }
    }

    public void OnEnterState(StateController controller)
    {
        // The speed scales the mob's base speed: moveSpeed 4 with a multiplier of 1.5 gives 6.
        controller.navMeshAgent.speed = controller.mob.moveSpeed * speedMultiplier;
        controller.navMeshAgent.stoppingDistance = stoppingDistance;
        if (controller.navMeshAgent.isOnNavMesh)
        {
            // Targeting the current position stops movement left over from the previous state.
            // This step is skipped when the agent is off the navmesh.
            controller.navMeshAgent.SetDestination(controller.transform.position);
        }

        for(int i = 0; i < enterAction.Length; i++)
        {
            if(enterAction[i])
            {
                enterAction[i].Act(controller);
            }
        }
    }
}
