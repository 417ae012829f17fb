/*
 * Chases any collider on the chosen layers within the look radius, with no view-cone test.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Look")]
public class LookDecision : Decision
{
    public LayerMask layers;

    public override bool Decide(StateController controller)
    {
        return Look(controller);
    }

    bool Look(StateController controller)
    {
        int n = Physics.OverlapSphereNonAlloc(controller.eyes.transform.position, controller.mob.lookSphereCastRadius, controller.colliders, layers);

        // Only index 0 is checked, so finding the mob's own collider there makes the decision
        // fail.
        if (n > 0 && controller.colliders[0] != controller.mob.mobCollider)
        {
            controller.chaseTarget = controller.colliders[0].transform;
            return true;
        }
        return false;
    }
}
