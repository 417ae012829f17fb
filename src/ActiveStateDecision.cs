/*
 * A pluggable AI decision that holds true while the chase target's own GameObject is active. It
 * needs a non-null chaseTarget.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/ActiveState")]
public class ActiveStateDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        return controller.chaseTarget.gameObject.activeSelf;
    }
}
