/*
 * Routes pause-menu and settings UI events to gameplay. Escape or the pause button toggles
 * Time.timeScale between 0 and 1 and shows or hides the pause canvas. Slider values go to the
 * touch pad and stick when they are assigned. The exit, save and reset buttons act on the scene
 * manager and the shared VoxelPlayEnvironment instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelPlay;
using UnityEngine.UI;

public class ButtonInput : MonoBehaviour
{
    public IOTouchPad touchPad;
    public IOStick stick;
    public Behaviour pauseCanvas;
    public int startSceneBuildIndex; //input the build index for the start screen

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PauseButtonClick();
        }
    }

    public void PauseButtonClick()
    {
        // Any scale below 1 counts as paused, so this branch resumes. PlayerPrefs are saved only
        // on resume.
        if (Time.timeScale < 1)
        {
            Time.timeScale = 1;
            PlayerPrefs.Save();

            if (pauseCanvas)
            {
                pauseCanvas.enabled = false;
            }
        }
        else
        {
            Time.timeScale = 0;
            if (pauseCanvas)
            {
                pauseCanvas.enabled = true;
            }
        }
    }

    public void UseCrosshair(bool value)
    {
        if (touchPad)
        {
            touchPad.OnUseCrosshair(value);
        }
    }

    public void ChangeSensitivity(float value)
    {
        if (touchPad)
        {
            touchPad.ChangeSens(value);
        }
    }

    public void ChangeSize(float value)
    {
        if (stick)
        {
            stick.ChangeSize(value);
        }
    }

    public void ExitButtonClick()
    {
        // The scale is restored before loading so the start scene does not open frozen if the game
        // was paused.
        Time.timeScale = 1;
        SceneManager.LoadScene(startSceneBuildIndex);
    }

    public void SaveButtonClick()
    {
        VoxelPlayEnvironment.instance.SaveGameBinary();
    }

    public void ResetSave()
    {
        VoxelPlayEnvironment.instance.ResetGameBinary();
    }
}
