using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;
using Random = UnityEngine.Random;

public class MobSpawner : MonoBehaviour
{
    public static MobSpawner instance;
    public float deltaPos;
    public float safeRadius;
    public float timeBetweenSpawns = 10f;
    public bool spawnMobs = true;
    public float minTime = 9f;
    public float maxTime = 20f;
    float timer;
    public VoxelPlayEnvironment env;

    List<MobSpawn> queue;
    public int maxNeutralMobs;

    private void Awake()
    {
        // A second spawner removes only this component and keeps the first instance.
        if (instance)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
            if (env == null)
            {
                env = VoxelPlayEnvironment.instance;
            }
            queue = new List<MobSpawn>();
            env.OnChunkAfterCreate += QueuePeacefulGroup;
        }
    }

    /// <summary>
    /// A new chunk that holds the ground of its middle column gets, once and with a chance of
    /// spawnRate in 1000, a group of one of the peaceful mobs standing there.
    /// </summary>
    void QueuePeacefulGroup(VoxelChunk chunk)
    {
        MobBase mobBase = env.world.mobBase;
        Vector3 pos = chunk.position;
        pos.y = env.GetHeight(pos);
        if (mobBase && mobBase.peacefulMobs.Count > 0 && Mathf.Abs(pos.y - chunk.position.y) < 8 && MobStarter.CheckChunkForMobSpawn(chunk.position) && Random.Range(0, 1000) < mobBase.spawnRate)
        {
            AddQueue(mobBase.peacefulMobs[Random.Range(0, mobBase.peacefulMobs.Count)], pos);
        }
    }

    private void FixedUpdate()
    {
        if (spawnMobs)
        {
            // Spawning waits until the world clock is above 0.
            if (env.currentTime > 0)
            {
                // Monsters spawn only outside the daytime window set by minTime and maxTime.
                if (!(env.currentTime > minTime && env.currentTime < maxTime))
                {
                    if (env.world.mobBase && env.world.mobBase.monsterMobs.Count > 0 && Time.time >= timer)
                    {
                        int r = Random.Range(0, env.world.mobBase.monsterMobs.Count);
                        // A neutral pick is skipped once the neutral cap is reached, and the timer
                        // is not reset, so another pick is tried next step.
                        if (!env.world.mobBase.monsterMobs[r].isNeutral || MobStarter.neutralMobsCount < maxNeutralMobs)
                        {
                            Vector3 pos = env.player.transform.position;

                            float d = Random.Range(-deltaPos, deltaPos);
                            // Each axis offset is pushed out by safeRadius. With deltaPos 10 and
                            // safeRadius 5, each axis moves 5 to 15 units in either direction, so
                            // a mob never spawns within safeRadius on both axes.
                            pos.x += d > 0 ? d + safeRadius : d - safeRadius;
                            d = Random.Range(-deltaPos, deltaPos);
                            pos.z += d > 0 ? d + safeRadius : d - safeRadius;

                            Instantiate(env.world.mobBase.monsterMobs[r].mob, pos, Quaternion.identity);

                            timer = Time.time + timeBetweenSpawns;
                        }
                    }
                }
            }
        }

        // Queued mobs appear one per fixed step instead of all at once.
        if(queue.Count > 0 && queue[0].quantity > 0)
        {
            Instantiate(queue[0].mob, queue[0].position, Quaternion.identity);
            queue[0].quantity--;
            if (queue[0].quantity <= 0)
                queue.RemoveAt(0);
        }
    }

    public void AddQueue(MobSpawnRates mob, Vector3 pos)
    {
        // maxRate is made inclusive. With minRate 2 and maxRate 4, the group holds 2 to 4 mobs. An
        // empty group is not queued, since it would stay at the head and block the later ones.
        int quantity = Random.Range(mob.minRate, mob.maxRate + 1);
        if (quantity > 0)
            queue.Add(new MobSpawn(mob.mob, quantity, pos));
    }
}
