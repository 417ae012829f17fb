/*
 * Chases the collider on the chosen layers that the overlap query reports first, but only if it
 * lies inside the mob's view cone from its eyes.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Look Angle")]
public class LookAngleDecision : Decision
{
    public LayerMask layers;

    public override bool Decide(StateController controller)
    {
        return Look(controller);
    }

    bool Look(StateController controller)
    {
        int n = Physics.OverlapSphereNonAlloc(controller.eyes.transform.position, controller.mob.lookSphereCastRadius, controller.colliders, layers);

        // Only index 0 is tested. If it is the mob's own collider or lies outside the cone, the
        // decision fails even when other colliders were found.
        if (n > 0 && controller.colliders[0] != controller.mob.mobCollider)
        {
            if(Misc.CheckAngle(controller.eyes.position, controller.eyes.forward, controller.colliders[0].transform.position, controller.mob.lookAngle))
            {
                controller.chaseTarget = controller.colliders[0].transform;
                return true;
            }
            
        }
        return false;
    }
}
