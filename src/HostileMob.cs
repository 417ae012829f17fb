/*
 * Adds sun damage to the base mob update. While the environment clock is strictly between minTime
 * and maxTime, the mob takes 2 Sun damage once per second, starting one second into daylight.
 */
using UnityEngine;
using VoxelPlay;

public class HostileMob : BasicMob
{
    [Header("Daytime time")]
    public float minTime = 8f;
    public float maxTime = 20f;

    /// <summary>
    /// Time of the next sun tick. Zero or below means the timer is not armed yet.
    /// </summary>
    float timeDamage = -1f;

    public override void DoStuff()
    {
        base.DoStuff();

        if (VoxelPlayEnvironment.instance.currentTime > minTime && VoxelPlayEnvironment.instance.currentTime < maxTime)
        {
            if (timeDamage <= 0f)
            {
                timeDamage = Time.time + 1f;
            }
            else
            {
                if(Time.time >= timeDamage)
                {
                    timeDamage = Time.time + 1f;
                    Damage(2, Element.Sun);
                }
            }
        }
        else
        {
            // Outside daylight the timer is disarmed, so the next daylight arms it first again.
            timeDamage = -1f;
        }
    }
}
