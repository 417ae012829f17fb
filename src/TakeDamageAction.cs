/*
 * A pluggable AI action that deals fire damage to the mob once every timeBetweenDamage seconds. It
 * restarts the state timer after each hit.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Take Damage")]
public class TakeDamageAction : ActionState
{
    public float timeBetweenDamage = 2f;
    public int damage = 2;

    public override void Act(StateController controller)
    {
        if (controller.CheckIfCountDownElapsed(timeBetweenDamage))
        {
            controller.mob.Damage(damage, Element.Fire);
            controller.stateTimeElapsed = 0f;
        }
    }
}
