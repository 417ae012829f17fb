using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window's action button: its label follows the selected recipe's state.
/// </summary>
public class ButtonUI : MonoBehaviour
{
    public Button button;
    public Text text;
    /// <summary>
    /// One label per CellState, in its order.
    /// </summary>
    public string[] stateTexts;

    /// <summary>
    /// With no argument the button goes back to Locked, as when nothing is selected.
    /// </summary>
    public void SetState(CellState state = CellState.Locked)
    {
        text.text = stateTexts[(int)state];
    }

    public void SetClickability(bool clickable)
    {
        button.interactable = clickable;
    }
}
