using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Call")]
public class RecievedCallDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        // Returns the flag as it was before this call and clears it, so one call triggers at most
        // one transition.
        bool r = controller.hasCall;
        controller.hasCall = false;

        return controller.chaseTarget != null && r;
    }
}
