/*
 * Owns a pool of ten arrows shared by all users of this asset. Init builds it, and Shoot fires the
 * first free arrow toward the target's current position. Each arrow gives its index back when it
 * stops.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Shooting Arrows")]
public class ShootArrow : ScriptableObject
{
    public GameObject arrow;
    public int damage = 4;
    /// <summary>
    /// Kept out of asset serialization, so the pool is built anew in each session.
    /// </summary>
    [System.NonSerialized]
    Projectile[] arrowPool;
    System.Collections.Generic.List<int> freeProjectiles;

    /// <summary>
    /// Builds the pool once per scene: arrows left from a scene that was unloaded are gone.
    /// </summary>
    public void Init()
    {
        if (arrowPool == null || arrowPool.Length == 0 || !arrowPool[0])
        {
            arrowPool = new Projectile[10];
            freeProjectiles = new System.Collections.Generic.List<int>();
            for (int i = 0; i < arrowPool.Length; i++)
            {
                arrowPool[i] = Instantiate(arrow).GetComponent<Projectile>();
                arrowPool[i].Init(damage);
                freeProjectiles.Add(i);
                // Copies i for each arrow, so each callback returns its own index and not the
                // loop's final value.
                int _i = i;
                arrowPool[i].returnProjectile = () =>
                {
                    ReturnProjectile(_i);
                };
            }
        }
    }

    public void Shoot(Transform origin, Vector3 attackPosition, Transform target)
    {
        // With all ten arrows in flight, the shot is skipped.
        if (freeProjectiles.Count > 0)
        {
            arrowPool[freeProjectiles[0]].Shoot(origin, attackPosition, target.position);
            freeProjectiles.RemoveAt(0);
        }
    }

    void ReturnProjectile(int index)
    {
        freeProjectiles.Add(index);
    }
}
