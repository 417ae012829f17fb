/*
 * A pluggable AI action that turns the mob toward its chase target at the mob's rotationSpeed, and
 * does nothing without a target.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Rotate")]
public class RotateAction : ActionState
{
    public override void Act(StateController controller)
    {
        if (controller.chaseTarget)
        {
            Misc.RotateTowards(controller.transform, controller.chaseTarget.position, controller.mob.rotationSpeed);
        }
    }
}
