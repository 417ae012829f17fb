/*
 * Sets a label's text on request, and does nothing if no Text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateTextUI : MonoBehaviour
{
    public Text text;

    public void UpdateText(string newText)
    {
        if (text)
        {
            text.text = newText;
        }
    }

}
