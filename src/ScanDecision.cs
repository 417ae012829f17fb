/*
 * Halts the agent, spins the mob in place at searchingTurnSpeed degrees per second, and returns
 * the controller's countdown check for searchDuration.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Scan")]
public class ScanDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        return Scan(controller);
    }

    bool Scan(StateController controller)
    {
        controller.navMeshAgent.isStopped = true;
        controller.transform.Rotate(0, controller.mob.searchingTurnSpeed * Time.deltaTime, 0);
        return controller.CheckIfCountDownElapsed(controller.mob.searchDuration);
    }
}
