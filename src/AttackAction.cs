using UnityEngine;

[CreateAssetMenu(menuName = "PluggableAI/Actions/Attack")]
public class AttackAction : ActionState
{
    public override void Act(StateController controller)
    {
        Attack(controller);
    }

    /// <summary>
    /// Strikes once attackRate seconds have counted down; BasicMob.Attack restarts the countdown.
    /// Nothing happens without a target, which the arrows need to aim at.
    /// </summary>
    void Attack(StateController controller)
    {
        if (controller.chaseTarget && controller.CheckIfCountDownElapsed(controller.mob.attackRate))
        {
            controller.mob.Attack();
            controller.mob.PlayAttackSounds();
        }
    }
}
