/*
 * Passes while the chase target is within 1.5 times the look radius of the eyes and inside the
 * view cone.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Target In View")]
public class TargetInViewDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        return Look(controller);
    }

    bool Look(StateController controller)
    {
        if (controller.chaseTarget != null)
        {
            // 2.25 is 1.5 squared, so with a radius of 10 the target may be up to 15 units away.
            if(Vector3.SqrMagnitude(controller.chaseTarget.position - controller.eyes.position) <= controller.mob.lookSphereCastRadius * controller.mob.lookSphereCastRadius * 2.25f)
            {
                if (Misc.CheckAngle(controller.eyes.position, controller.eyes.forward, controller.chaseTarget.position, controller.mob.lookAngle))
                {
                    return true;
                }

            }
        }

        return false;
    }
}
