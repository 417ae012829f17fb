/*
 * Passes once each time the mob's took-damage flag was set, clearing the flag as it reads it.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Damage")]
public class RecievedDamageDecision : Decision
{
    int previousHealth = -1;

    public override bool Decide(StateController controller)
    {
        return CheckHealth(controller);
    }

    bool CheckHealth(StateController controller)
    {
        bool result = controller.mob.tookDamage;
        controller.mob.tookDamage = false;
        return result;
    }
}
