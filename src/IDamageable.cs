/*
 * Declares damage by element, optionally with an attacker, plus healing and dying.
 */
using UnityEngine;

public interface IDamageable
{
    void Damage(int damage, Element damageElement);

    void Damage(int damage, Element damageElement, Transform attacker);

    void Heal(int heal);

    void Die();
}
