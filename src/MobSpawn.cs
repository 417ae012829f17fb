/*
 * One queued spawn: how many copies of a prefab remain to be created at a position.
 */
using UnityEngine;

public class MobSpawn
{
    public GameObject mob;
    public int quantity;
    public Vector3 position;

    public MobSpawn(GameObject mob, int quantity, Vector3 position)
    {
        this.mob = mob;
        this.quantity = quantity;
        this.position = position;
    }
}
