/*
 * Forwards the animation event to the controller's attack audio method.
 */
using UnityEngine;

public class PlayerAnimatorEvents : MonoBehaviour
{
    public FPController controller;
        
    public void AttackSound()
    {
        controller.PlayAttackAudio();
    }
}
