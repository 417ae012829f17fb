using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Call")]
public class RecievedCallDecision : Decision
{
    public override bool Decide(StateController controller)
    {
        // Returns the flag as it was before this call. Afterwards hasCall is left true.
        bool r = controller.hasCall;
        controller.hasCall = true;

        return controller.chaseTarget != null && r;
    }
}
