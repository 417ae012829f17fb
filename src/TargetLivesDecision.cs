using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Target Lives Decision")]
public class TargetLivesDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        // A target whose GameObject is inactive counts as dead.
        if (controller.chaseTarget && controller.chaseTarget.gameObject.activeSelf)
        {
            if(controller.chaseTarget == VoxelPlayEnvironment.instance.player.transform)
            {
                // Either way, a live player target makes this return true.
                VoxelPlayEnvironment.instance.player.player.GetHealth();
                return true;
            }
            else
            return true;
        }
        else
        return false;
    }
}
