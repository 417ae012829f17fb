/*
 * Tracks the registered mob controllers and the chunks already given a peaceful spawn roll, in
 * statics that outlive a scene. Mobs register through AddMob and wait until StartAI runs. After
 * that, each new mob is activated at once. RemoveAI takes a mob out and keeps the neutral count in
 * step, and the spawner reads that count to cap neutral monsters. SaveMobs and LoadMobs write and
 * read both lists beside a save path, and Init clears everything for a new world.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VoxelPlay;

public static class MobStarter
{
    private static List<StateController> mobs;
    private static bool aiStarted;
    /// <summary>
    /// Index up to which StartAI has already run, so a later call only visits mobs added since.
    /// </summary>
    private static int lastInd;
    /// <summary>
    /// Chunk positions that have already had their one spawn roll. They are written to the Chunks
    /// file.
    /// </summary>
    private static List<Vector3> paintedChunks;
    /// <summary>
    /// Number of registered neutral mobs. The spawner skips a neutral monster once this reaches its
    /// limit.
    /// </summary>
    public static int neutralMobsCount;

    /// <summary>
    /// Returns true and records the position the first time a chunk is seen, and false after that.
    /// The spawner calls this before its random roll, so a chunk is used up even when the roll
    /// fails. Contains is a linear scan.
    /// </summary>
    public static bool CheckChunkForMobSpawn(Vector3 chunk)
    {
        if(paintedChunks == null)
        {
            paintedChunks = new List<Vector3>();
            paintedChunks.Add(chunk);
            return true;
        }
        else
        {
            if(paintedChunks.Count > 0)
            {
                if (!paintedChunks.Contains(chunk))
                {
                    paintedChunks.Add(chunk);
                    return true;
                }
            }
            else
            {
                paintedChunks.Add(chunk);
                return true;
            }
        }
        return false;
    }

    public static void AddMob(StateController mob)
    {
        if (mobs == null)
        {
            mobs = new List<StateController>();
        }
        // Mobs added before StartAI wait in the list and are started in one batch by StartAI.
        // Every neutral mob in the list, loaded or spawned, raises the neutral count.
        mobs.Add(mob);
        if (mob.mob.isNeutral)
            neutralMobsCount++;

        if (aiStarted)
        {
            // Once AI has started, a new mob is activated immediately.
            StartAI(mobs.Count - 1);
        }
    }

    /// <summary>
    /// The flag is set first so that mobs added afterwards start straight from AddMob. Mobs that
    /// are already active are left alone.
    /// </summary>
    public static void StartAI()
    {
        aiStarted = true;
        if (mobs != null)
        {
            for (int i = lastInd; i < mobs.Count; i++)
            {
                if (!mobs[i].aiActive)
                {
                    mobs[i].SetupAI(true);
                    mobs[i].enabled = true;
                }
            }
            lastInd = mobs.Count;
        }
    }

    /// <summary>
    /// Activates one mob by list index. The caller must pass a valid index, as AddMob does with the
    /// last entry.
    /// </summary>
    public static void StartAI(int index)
    {
        if (!mobs[index].aiActive)
        {
            mobs[index].SetupAI(true);
            mobs[index].enabled = true;
        }
    }

    public static void RemoveAI(StateController mob)
    {
        if (mobs != null)
        {
            if (mobs.Count > 0)
            {
                // Decrements only for a neutral mob that was in the list, and so was counted.
                if (mobs.Remove(mob) && mob.mob.isNeutral)
                    neutralMobsCount--;
            }
        }
    }

    /// <summary>
    /// Writes the mob count and then each mob's own record to path plus "Mobs". It also writes the
    /// chunk count and then each position to path plus "Chunks". The chunk file is left untouched
    /// when no chunk is recorded.
    /// </summary>
    public static void SaveMobs(string path)
    {
        if (mobs != null)
        {
            if (mobs.Count > 0)
            {
                using (BinaryWriter writer = new BinaryWriter(File.Open(path + "Mobs", FileMode.Create)))
                {
                    writer.Write(mobs.Count);
                    for (int i = 0; i < mobs.Count; i++)
                    {
                        mobs[i].mob.SaveMob(writer);
                    }
                }
            }
            else
            {
                // With no mobs left the file of an earlier save is deleted.
                File.Delete(path + "Mobs");
            }
        }
        if (paintedChunks != null)
        {
            if(paintedChunks.Count > 0)
            {
                using (BinaryWriter writer = new BinaryWriter(File.Open(path + "Chunks", FileMode.Create)))
                {
                    writer.Write(paintedChunks.Count);
                    for(int i = 0; i < paintedChunks.Count; i++)
                    {
                        SaveSystem.EncodeVector3Binary(writer, paintedChunks[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mob records are read only when the world has a mob base. Each record starts with the mob's
    /// id. A known prefab is instantiated, and its BasicMob reads the rest of the record from the
    /// same reader.
    /// </summary>
    public static void LoadMobs(string path)
    {
        string file = path + "Mobs";
        if (VoxelPlayEnvironment.instance.world.mobBase && File.Exists(file))
        {
            using (BinaryReader reader = new BinaryReader(File.Open(file, FileMode.Open)))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // Stops early if the stream ends before count records have been read.
                    if (reader.BaseStream.Position == reader.BaseStream.Length)
                    {
                        break;
                    }
                    string id = reader.ReadString();
                    var prefab = VoxelPlayEnvironment.instance.world.mobBase.FindMob(id);
                    if (!prefab)
                    {
                        // An id no longer in the mob base: its health, position and chase flag
                        // are skipped and the next record is read.
                        reader.ReadInt32();
                        SaveSystem.DecodeVector3Binary(reader);
                        reader.ReadBoolean();
                        continue;
                    }
                    var mob = GameObject.Instantiate(prefab);
                    if (mob)
                    {
                        var basicMob = mob.GetComponentInParent<BasicMob>();
                        if (basicMob)
                        {
                            basicMob.LoadMob(reader);
                        }
                    }
                }
            }
        }

        file = path + "Chunks";
        if (File.Exists(file))
        {
            using (BinaryReader reader = new BinaryReader(File.Open(file, FileMode.Open)))
            {
                // The loaded list replaces any chunks recorded so far.
                paintedChunks = new List<Vector3>();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    paintedChunks.Add(SaveSystem.DecodeVector3Binary(reader));
                }
            }
        }
    }

    /// <summary>
    /// Every registered mob whose chase target is the player's transform drops that target.
    /// </summary>
    public static void OnPlayerDeath()
    {
        var player = VoxelPlayEnvironment.instance.player.transform;
        if (mobs != null)
        {
            for (int i = 0; i < mobs.Count; i++)
            {
                if (mobs[i].chaseTarget == player)
                {
                    mobs[i].chaseTarget = null;
                }
            }
        }
    }

    /// <summary>
    /// Forgets the mobs, chunks and counts of an earlier world, since the statics outlive the scene;
    /// the player's Awake calls it, as it does InteractablesManager.Init.
    /// </summary>
    public static void Init()
    {
        mobs = null;
        paintedChunks = null;
        // Resetting lastInd together with the list makes StartAI begin again at index 0 for the
        // new world's mobs.
        aiStarted = false;
        lastInd = 0;
        neutralMobsCount = 0;
    }
}
