/*
 * Passes while the chase target exists and is active. When the target is the player, it also
 * requires health above zero.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Target Lives Decision")]
public class TargetLivesDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        // The Unity object check fails for a destroyed target as well as for a missing one.
        if (controller.chaseTarget && controller.chaseTarget.gameObject.activeSelf)
        {
            if(controller.chaseTarget == VoxelPlayEnvironment.instance.player.transform)
            {
                // A dead player is no longer a target.
                return VoxelPlayEnvironment.instance.player.player.GetHealth() > 0;
            }
            else
            return true;
        }
        else
        return false;
    }
}
