using UnityEngine;

public class TribalMob : BasicMob
{
    /// <summary>
    /// Compared against a squared distance, so 25 reaches mobs within 5 units.
    /// </summary>
    public float callDistance;

    void Awake()
    {
        RegisterToTribe();

        base.Awake();
    }

    public void RegisterToTribe()
    {
        Tribal.AddToTribe(this);
    }

    public void CallFromTribe(Transform target)
    {
        controller.hasCall = true;
        controller.chaseTarget = target;
    }

    /// <summary>
    /// The alert goes out before a killed mob is removed, so the tribe is called even when this mob
    /// then leaves it.
    /// </summary>
    public override void Damage(int damage, Element damageElement, Transform attacker)
    {
        base.Damage(damage, damageElement, attacker);

        Tribal.CallForTribe(this);

        // Only a mob killed by the hit leaves the tribe here; a survivor stays in the list and
        // answers later calls.
        if (health <= 0)
        {
            Tribal.RemoveForTribe(this);
        }
    }
}
