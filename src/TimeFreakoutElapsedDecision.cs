/*
 * Works like the time-elapsed check, but uses the mob's own freakoutTime as the duration.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Freak Out Time Elapsed")]
public class TimeFreakoutElapsedDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        return controller.CheckIfCountDownElapsed(controller.mob.freakoutTime);
    }
}
