/*
 * Passes only while a chase target exists and stands closer than the mob's attack range.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Attack Decision")]
public class InRangeForAttackDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        if (controller.chaseTarget)
        {
            // Compares squared values, so an attackRange of 2 gives a limit of 4 and the target
            // must be nearer than 2 units.
            if (Vector3.SqrMagnitude(controller.chaseTarget.position - controller.transform.position) < controller.mob.attackRange * controller.mob.attackRange)
            {
                return true;
            }
        }

        return false;
    }
}
