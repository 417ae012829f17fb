/*
 * Shows the player's current item name and fades it out. SetText restores full opacity and sets a
 * start time, and the FadeOut coroutine waits until that time, then lowers alpha each frame until
 * it reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelPlay;
using Object = UnityEngine.Object;

public class TextShowUI : MonoBehaviour
{
    public Text text;

    private Color color;

    public float waitTime;

    public float speed;

    private float increment;

    private float t;

    private bool isFading;

    private float timeStarted;

    void Start()
    {
        VoxelPlayEnvironment.instance.player.SetItemName = SetText;
        // t falls by 1/speed per second, so the fade lasts speed seconds; with speed 2 it takes 2
        // seconds.
        increment = 1 / speed;
        color = text.color;
    }

    public void SetText(string text)
    {
        if (text != string.Empty)
        {
            if (this.text.text != text)
            {
                this.text.text = text;
            }
            t = 1;
            timeStarted = Time.time + waitTime;
            color.a = t;
            this.text.color = color;
            // A running fade picks up the reset t and start time, so repeated names restart the
            // wait without a second coroutine.
            if (!isFading)
            {
                StartCoroutine(FadeOut());
            }
        }
        else
        {
            // An empty name stops the fade and hides the text at once.
            t = 0f;
            StopAllCoroutines();
            this.text.enabled = false;
            isFading = false;
        }
    }

    public IEnumerator FadeOut()
    {
        isFading = true;
        text.enabled = true;
        while (t > 0)
        {
            if (Time.time >= timeStarted)
            {
                color.a = t;
                text.color = color;
                t -= increment * Time.deltaTime;
            }
            yield return null;
        }

        text.enabled = false;
        isFading = false;
    }
}
