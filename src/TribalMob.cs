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
    /// The alert goes out before the survivor is removed, so the tribe is called even when this mob
    /// then leaves it.
    /// </summary>
    public override void Damage(int damage, Element damageElement, Transform attacker)
    {
        base.Damage(damage, damageElement, attacker);

        Tribal.CallForTribe(this);

        // Only a mob that survives the hit leaves the tribe here; a mob at zero or less health
        // stays in the list.
        if (health > 0)
        {
            Tribal.RemoveForTribe(this);
        }
    }
}
