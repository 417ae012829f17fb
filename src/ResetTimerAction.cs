/*
 * Sets the state timer to half the mob's attackRate, so attackRate 2 gives 1.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Reset Timer")]
public class ResetTimerAction : ActionState
{
    public override void Act(StateController controller)
    {
        controller.stateTimeElapsed = controller.mob.attackRate / 2f; 
    }
}
