/*
 * A menu controller that chooses a world type and save slot and shows or hides a popup depending
 * on whether the slot's save file exists. It can also delete a slot's files and load the game
 * scene. It survives the scene load, so SetSaves can later hand the chosen world, recipe book and
 * save name to VoxelPlayEnvironment and then destroy itself. Saves live in a VoxelPlay folder
 * under the persistent data path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using VoxelPlay;

public class LevelLoading : MonoBehaviour
{
    public int sceneBuildIndex = 1;
    public string saveName;
    public WorldSetup worlds;
    public Text textField;
    public InputField inputField;
    public WorldType type;
    string path;
    public string[] url;

    public GameObject loadingScreen;

    public int maxScreenWidth;
    public UnityEvent popUpShowButton;
    public UnityEvent popUpHideButton;

    /// <summary>
    /// Caps the frame rate at 30. Above 1000 pixels of width it sets the width to maxScreenWidth
    /// and keeps the aspect: 1920x1080 with maxScreenWidth 1280 gives ratio 0.5625 and 1280x720.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 30;

        if (Screen.width > 1000) 
        {
            float aspectRatio = Screen.height / (float)Screen.width;
            Screen.SetResolution(maxScreenWidth, (int)(maxScreenWidth * aspectRatio), Screen.fullScreen);
        }
    }

    void Start()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Without a world for the type nothing is set, but the object is still destroyed.
    /// </summary>
    public void SetSaves()
    {
        var world = worlds.GetWorld(type);

        if (world)
        {
            world.seed = -1;
            VoxelPlayEnvironment.instance.world = world;
            VoxelPlayEnvironment.instance.loadSavedGame = true;
            VoxelPlayEnvironment.instance.craftingRecipeBook = worlds.GetCraftingRecipeBook(type);
            VoxelPlayEnvironment.instance.saveFilename = saveName;
        }

        Destroy(gameObject);
    }

    public void SetSaveName(string saveName)
    {
        this.saveName = saveName;
    }

    /// <summary>
    /// LoadLevel takes the save name from textField first, while LoadWorld keeps the current one.
    /// </summary>
    public void LoadLevel()
    {
        GetText();
        SceneManager.LoadScene(sceneBuildIndex);
    }

    public void GetText()
    {
        saveName = textField.text;
    }

    /// <summary>
    /// Slot 2 gives the save name slot2 and checks for slot2.bytes in the save folder.
    /// </summary>
    public void ChooseWorld(int world)
    {
        type = (WorldType)world;
        saveName = "slot" + world;

        if (File.Exists(GetFullFilename() + "/" + saveName + ".bytes"))
        {
            popUpShowButton?.Invoke();
        }
        else
        {
            popUpHideButton?.Invoke();
        }
    }

    /// <summary>
    /// Deletes every file in the save folder whose path contains the save name.
    /// </summary>
    public void ResetWorld()
    {
        string[] allFiles = Directory.GetFiles(GetFullFilename());
        for (var i = 0; i < allFiles.Length; i++)
        {
            if (allFiles[i].Contains(saveName))
            {
                File.Delete(allFiles[i]);
            }
        }
    }

    public void StartWorldLoading()
    {
        loadingScreen.SetActive(true);
    }

    public void LoadWorld()
    {
        SceneManager.LoadScene(sceneBuildIndex);
    }

    /// <summary>
    /// Builds the save folder path and creates the folder if it doesn't exist.
    /// </summary>
    string GetFullFilename()
    {
        if (path == null || path.Length > 0)
        {
            path = (Application.persistentDataPath) + "/VoxelPlay";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        return path;
    }

    //Exit Button
    public void ExitButtonClick()
    {
        Application.Quit();
    }

    public void SocialMediaButton(int socialButton)
    {
        Application.OpenURL(url[socialButton]);
    }

}
