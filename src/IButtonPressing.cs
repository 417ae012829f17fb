using UnityEngine;

/// <summary>
/// Receives separate callbacks for a press, a long press and its release.
/// </summary>
public interface IButtonPressing
{
    //When this player press the button
    void ButtonPress();
    //When this player long press the button
    void ButtonLongPressed();
    //When this player release the button
    void ButtonLongReleased();
}
