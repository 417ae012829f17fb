/*
 * Keeps the level and experience labels current by subscribing to the environment's level and
 * points events, writing e.g. "5 Level" and "120 EXP".
 */
using UnityEngine;
using VoxelPlay;

public class TextUpdateLatcher : MonoBehaviour
{
    public UpdateTextUI levelText;
    public UpdateTextUI pointsText;

    void Awake()
    {
        VoxelPlayEnvironment.instance.NewLevel += () => { levelText.UpdateText($"{VoxelPlayEnvironment.instance.level} Level"); };
        VoxelPlayEnvironment.instance.LevelPointsChanged +=
            () => { pointsText.UpdateText($"{VoxelPlayEnvironment.instance.levelPoints} EXP"); };
    }
}
