/*
 * A pluggable AI action that keeps steering the nav agent toward the chase target's current
 * position. It does nothing while the agent is off the NavMesh or there is no target.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Chase")]
public class ChaseAction : ActionState
{
    public override void Act(StateController controller)
    {
        Chase(controller);
    }

    void Chase(StateController controller)
    {
        if(controller.navMeshAgent.isOnNavMesh && controller.chaseTarget)
        {
            controller.navMeshAgent.destination = controller.chaseTarget.position;
            controller.navMeshAgent.isStopped = false;
        }
    }
}
