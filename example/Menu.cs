/*
 * Builds the menu scene's objects in code and wires each button to a LevelLoading method. Three
 * world buttons choose a slot, play and the popup's continue start loading and load the world, the
 * named play button loads a level, and reset clears the world. Two UnityEvents show or hide the
 * popup and swap it with the play button. BuildContent runs first because LevelLoading needs the
 * world setup it makes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Menu scene (build index 0): LevelLoading with its world buttons, play, reset, exit and
/// link buttons, the popup for a slot that has a save, and the loading screen.
/// </summary>
public static partial class Host
{
    public static LevelLoading menu;

    static void BuildMenu()
    {
        BuildContent();
        var root = Root("Menu");
        var canvas = NewCanvas("MainMenu", root.transform).transform;
        menu = root.AddComponent<LevelLoading>();
        menu.worlds = worlds;
        menu.maxScreenWidth = 1200;
        menu.url = new[] { "https://example.org/community", "https://example.org/video" };
        var field = Add<InputField>(Node("NameField", canvas, 600, 450));
        menu.inputField = field;
        menu.textField = Label("NameText", field.transform, "");
        field.textComponent = menu.textField;

        var popup = Node("Popup", canvas, 600, 270);
        popup.SetActive(false);
        var play = NewButton("PlayButton", canvas, () => { menu.StartWorldLoading(); menu.LoadWorld(); }, 600, 200);
        NewButton("ContinueButton", popup.transform, () => { menu.StartWorldLoading(); menu.LoadWorld(); }, 550, 270);
        // After resetting, it fires the hide event, so the popup closes and the play button comes
        // back.
        NewButton("ResetButton", popup.transform, () => { menu.ResetWorld(); menu.popUpHideButton.Invoke(); }, 650, 270);
        menu.popUpShowButton = new UnityEngine.Events.UnityEvent();
        // Showing the popup hides play, so only continue or reset can go on.
        menu.popUpShowButton.AddListener(() => { popup.SetActive(true); play.gameObject.SetActive(false); });
        menu.popUpHideButton = new UnityEngine.Events.UnityEvent();
        menu.popUpHideButton.AddListener(() => { popup.SetActive(false); play.gameObject.SetActive(true); });
        for (int i = 0; i < 3; i++)
        {
            // Copied on each pass, so each lambda keeps its own index 0, 1 or 2. Capturing i
            // directly would give every button 3 after the loop ends.
            int world = i;
            NewButton("World" + i, canvas, () => menu.ChooseWorld(world), 400 + 200 * i, 350);
        }
        NewButton("NamedPlayButton", canvas, () => { menu.StartWorldLoading(); menu.LoadLevel(); }, 800, 450);
        NewButton("ExitButton", canvas, menu.ExitButtonClick, 600, 100);
        NewButton("CommunityLink", canvas, () => menu.SocialMediaButton(0), 1100, 50);
        NewButton("VideoLink", canvas, () => menu.SocialMediaButton(1), 1150, 50);
        menu.loadingScreen = NewCanvas("LoadingScreen", root.transform).gameObject;
        Label("LoadingText", menu.loadingScreen.transform, "Loading...");
        menu.loadingScreen.SetActive(false);
        BuildSkinSlot(canvas);
        root.SetActive(true);
    }

    /// <summary>A skin slot as the skins screen sets it up (SkinSlot.cs).</summary>
    static partial void BuildSkinSlot(Transform canvas);
}
