/*
 * A pluggable AI action that moves the mob between random nearby points and waits a random time
 * after each arrival.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Wander")]
public class WanderAction : ActionState
{
    public float timeRange = 5f;
    public float destinationRange = 10f;
 
    public override void Act(StateController controller)
    {
        Wander(controller);
    }

    void Wander(StateController controller)
    {
        if (controller.navMeshAgent.isOnNavMesh && controller.navMeshAgent.remainingDistance < 1f)
        {
            // A timer below zero means no wait is set. On arrival a wait of 1 to timeRange seconds
            // is drawn, and once it passes, a point up to destinationRange away on x and z at the
            // same height is chosen. From (0,0,0) with range 10, that point lies in (-10..10, 0,
            // -10..10).
            if (controller.timer < 0f)
            {
                controller.timer = Random.Range(1f, timeRange);
            }
            else if (controller.CheckIfCountDownElapsed(controller.timer))
            {
                controller.stateTimeElapsed = 0f;
                controller.timer = -1;
                controller.navMeshAgent.SetDestination(controller.transform.position + new Vector3(Random.Range(-destinationRange, destinationRange), 0f, Random.Range(-destinationRange, destinationRange)));
            }
        }
    }
}
