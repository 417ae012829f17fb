/*
 * Keeps one shared static list of tribal mobs, filled as each mob wakes; when one is hit, every
 * other live member near it is given the caller's chase target.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Tribal
{
    public static List<TribalMob> mobs;

    public static void CallForTribe(TribalMob mob)
    {
        if (mob != null && mobs != null)
        {
            if (mobs.Count > 0)
            {
                Vector3 p = mob.transform.position;

                for (int i = 0; i < mobs.Count; i++)
                {
                    // Unity's bool check skips mobs that were destroyed but are still in the list.
                    if (mobs[i])
                    {
                        // callDistance is compared with the squared distance, so a value of 25
                        // reaches mobs within 5 units.
                        if (mob != mobs[i] && Vector3.SqrMagnitude(p - mobs[i].transform.position) <= mob.callDistance)
                        {
                            mobs[i].CallFromTribe(mob.controller.chaseTarget);
                        }
                    }
                }
            }
        }
    }

    public static void RemoveForTribe(TribalMob mob)
    {
        if (mob != null && mobs != null)
        {
            if (mobs.Count > 0)
            {
                mobs.Remove(mob);
            }
        }
    }

    public static void AddToTribe(TribalMob tribalMob)
    {
        if (mobs == null)
        {
            mobs = new List<TribalMob>();
        }

        mobs.Add(tribalMob);
    }
}
