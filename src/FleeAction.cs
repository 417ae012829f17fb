/*
 * A pluggable AI action that sends the mob to a new random point whenever it comes within 1 unit
 * of its current destination. Points lie up to destinationRange away on x and z, with no wait
 * between them.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Flee")]
public class FleeAction : ActionState
{
    public float destinationRange = 10f;

    public override void Act(StateController controller)
    {
        Flee(controller);
    }

    void Flee(StateController controller)
    {
        if (controller.navMeshAgent.isOnNavMesh && controller.navMeshAgent.remainingDistance < 1f)
        {
            controller.navMeshAgent.SetDestination(controller.transform.position + new Vector3(Random.Range(-destinationRange, destinationRange), 0f, Random.Range(-destinationRange, destinationRange)));
        }
    }
}
