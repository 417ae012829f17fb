/*
 * Drives the start menu, the world start and the nav-mesh bake through scripted Play commands,
 * then checks scene objects, Host state and save files. Each test begins from Play.Menu or
 * Play.World, and the first test uses the data folder returned by Play.Menu to plant save files
 * and check them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using VoxelPlay;
using Xunit;

/// <summary>The menu, the world start and the nav-mesh tools.</summary>
public class StartTests
{
    [Fact]
    public void MenuShowsThePopupOnlyForASavedSlotResetsItExitsAndOpensLinks()
    {
        var data = Play.Menu();
        Play.Run("tap World1");
        Assert.False(Host.Find("PlayButton") == null);
        // Empty slot1 files are enough to make World1 count as saved, so the next tap shows
        // Continue instead of Play.
        File.WriteAllText(Path.Combine(data, "VoxelPlay", "slot1.bytes"), "");
        File.WriteAllText(Path.Combine(data, "VoxelPlay", "slot1Inv"), "");

        var shown = Play.Run("tap World1", "show");
        Assert.Contains("ContinueButton", shown);
        // The two leading spaces keep this check from matching a longer name ending in PlayButton,
        // such as NamedPlayButton.
        Assert.DoesNotContain("  PlayButton", shown);

        Play.Run("tap ResetButton");
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "VoxelPlay")));
        Assert.Contains("  PlayButton", Play.Run("show"));

        Assert.Contains("OpenURL https://example.org/video", Play.Run("tap VideoLink"));
        Play.Run("tap ExitButton");
        Assert.True(Host.quit);
    }

    [Fact]
    public void PlayOpensTheWorldWithThePlayerOnTheGroundAndTheControllerOn()
    {
        Play.World();

        var env = VoxelPlayEnvironment.instance;
        Assert.Equal("slot0", env.saveFilename);
        Assert.True(env.worldLoaded);
        Assert.True(Host.controller.characterController.enabled);
        Assert.True(Host.controller.characterController.isGrounded);
        // The expected height is the ground height plus 0.9, compared to one decimal place.
        Assert.Equal(env.GetHeight(Host.controller.transform.position) + 0.9f, Host.controller.transform.position.y, 1);
        Assert.Null(Object.FindObjectOfType<LevelLoading>());

        Play.Menu();
        Play.Run("type NameField castle", "tap NamedPlayButton", "wait 1");
        Assert.Equal("castle", VoxelPlayEnvironment.instance.saveFilename);
    }

    [Fact]
    public void NavMeshBakesOncePerToggleAndTheTestSceneGoesBackToTheMenu()
    {
        Play.World();
        var bake = Object.FindObjectOfType<TESTBAKENAVMESH>();
        bake.bake = true;
        Play.Run("wait 0.2");
        // One build and a cleared flag show that a single toggle yields exactly one bake.
        Assert.Equal(1, bake.mesh.buildCount);
        Assert.False(bake.bake);

        new GameObject("Test").AddComponent<TestNavmesh>();
        Play.Run("wait 0.1");
        // LevelLoading is absent in the running world, so its return shows the test scene went
        // back to the menu.
        Assert.NotNull(Object.FindObjectOfType<LevelLoading>());
    }
}
