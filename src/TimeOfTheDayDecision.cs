/*
 * Passes while the environment clock lies between timeMin and timeMax inclusive, or outside that
 * range when isInverted is set.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "PluggableAI/Decisions/Time of the Day")]
public class TimeOfTheDayDecision : Decision
{
    public bool isInverted = false;
    public float timeMin;
    public float timeMax;

    public override bool Decide(StateController controller)
    {
        float time = VoxelPlayEnvironment.instance.currentTime;
        bool decision = (time >= timeMin && time <= timeMax);
        return isInverted ? !decision : decision;
    }
}
