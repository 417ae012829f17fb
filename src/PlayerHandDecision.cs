/*
 * Makes the player the chase target when they are within reach and hold one of the mob's food
 * items. A mob with no food never passes.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Player Hand Decision")]
public class PlayerHandDecision : Decision
{
    public float maxDistance = 0;

    public override bool Decide(StateController controller)
    {
        if (controller.mob.food == null || controller.mob.food.Length == 0)
        {
            return false;
        }
        else
        {
            return CheckHand(controller);
        }
    }

    bool CheckHand(StateController controller)
    {
        // maxDistance is compared with a squared distance, so it is in squared units: 9 means
        // within 3 units.
        if(Vector3.SqrMagnitude(VoxelPlayEnvironment.instance.player.transform.position - controller.transform.position) <= maxDistance)
        {
            if (VoxelPlayEnvironment.instance.HasItemsInHand(controller.mob.food))
            {
                controller.chaseTarget = VoxelPlayEnvironment.instance.player.transform;
                return true;
            }
        }
        
        return false;
    }
}
