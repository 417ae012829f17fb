/*
 * Lists the peaceful and monster mob prefabs a world can spawn, with their group sizes, and maps a
 * saved id back to its prefab.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(menuName = "Mob Base")]
public class MobBase : ScriptableObject
{
    public List<MobSpawnRates> peacefulMobs;
    public List<MobSpawnRates> monsterMobs;

    /// <summary>
    /// The spawner reads this as a chance out of 1000 per new chunk, so 10 gives 1%.
    /// </summary>
    [Range(0,1000)]
    public int spawnRate = 10;

    /// <summary>
    /// Caches the last id found, so loading many mobs of one kind skips the list scans.
    /// </summary>
    string previousID;
    GameObject previousMob;
    public GameObject FindMob(string id)
    {
        if (id == previousID)
        {
            return previousMob;
        }

        // Peaceful mobs are searched first, so an id in both lists returns the peaceful prefab. An
        // unknown id returns null.
        for (int i = 0; i < peacefulMobs.Count; i++)
        {
            if (peacefulMobs[i].id == id)
            {
                previousID = id;
                previousMob = peacefulMobs[i].mob;
                return peacefulMobs[i].mob;
            }
        }

        for (int i = 0; i < monsterMobs.Count; i++)
        {
            if (monsterMobs[i].id == id)
            {
                previousID = id;
                previousMob = monsterMobs[i].mob;
                return monsterMobs[i].mob;
            }
        }
        return null;
    }
}

[System.Serializable]
public class MobSpawnRates
{
    public string id;
    public GameObject mob;
    public bool isNeutral = false;
    public int minRate = 2;
    public int maxRate = 4;
}
