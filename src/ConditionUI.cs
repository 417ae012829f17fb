using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a locked recipe asks for: the level and the points it costs.
/// </summary>
public class ConditionUI : MonoBehaviour
{
    public Text text;

    /// <summary>
    /// Shown only for Locked and Upgradeable; with no argument it hides.
    /// </summary>
    public void SetState(CellState state = CellState.Normal, int level = 0, int cost = 0)
    {
        text.text = $"{level} Level {cost} EXP";
        text.enabled = state == CellState.Locked || state == CellState.Upgradeable;
    }
}
