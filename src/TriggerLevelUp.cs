/*
 * Fires the animator's Play trigger on each new-level event from the voxel environment, except
 * during the first five seconds of play.
 */
using UnityEngine;
using VoxelPlay;

public class TriggerLevelUp : MonoBehaviour
{
    public Animator controller;

    void Start()
    {
        VoxelPlayEnvironment.instance.NewLevel += TriggerAnimation;
    }

    public void TriggerAnimation()
    {
        if(Time.time > 5)
            controller.SetTrigger("Play");
    }
}
