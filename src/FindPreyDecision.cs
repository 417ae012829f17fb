using UnityEngine;
using VoxelPlay;
using Random = UnityEngine.Random;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Find Prey Decision")]
public class FindPreyDecision : Decision
{
    public string tagString = "Peaceful";
    public float timer = 3f;

    public override bool Decide(StateController controller)
    {
        return FindPrey(controller);
    }

    bool FindPrey(StateController controller)
    {
        // Only colliders on the "Mob" layer are gathered, and they land in the controller's shared
        // buffer, which the other look decisions also fill.
        int n = Physics.OverlapSphereNonAlloc(controller.eyes.position, controller.mob.lookSphereCastRadius, controller.colliders, LayerMask.GetMask("Mob"));

        // Takes the first of the n colliders just found that carries tagString and is not this
        // mob's own collider, and makes it the chase target.
        for(int i = 0; i < n; i++)
        {
            if(controller.colliders[i] != null)
            if (controller.colliders[i].CompareTag(tagString))
            {
                if(controller.colliders[i] != controller.mob.mobCollider)
                {
                    controller.chaseTarget = controller.colliders[i].transform;
                    return true;
                }
                
            }
        }

        return false;
    }
}
