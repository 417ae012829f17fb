/*
 * Passes when the controller's countdown check reports that time seconds have elapsed.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Time Elapsed")]
public class TimeElapsedDecision : Decision
{
    public float time = 10f;

    public override bool Decide(StateController controller)
    {
        return controller.CheckIfCountDownElapsed(time);
    }
}
