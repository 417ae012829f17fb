/*
 * Runs the game twice on one data folder. The first run places a block, fills a chest, starts a
 * furnace, gains experience, takes damage, registers a door and saves from the pause menu;
 * Host.Start then begins a second run that reads the slot files back. The second test writes slot
 * files by hand through SaveSystem, so that loading can be checked against partial or odd data: an
 * inventory file without chest or furnace sections, no experience file, and a mob list with an
 * unknown id.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelPlay;
using Xunit;

/// <summary>Save, load and reset across two program runs on one data folder.</summary>
public class SaveTests
{
    /// <summary>
    /// The door sits at the centre of its block; its top half is the block above it.
    /// </summary>
    static readonly Vector3 FurnaceAt = new Vector3(0, 10, 3), ChestAt = new Vector3(2, 10, 3), Door = new Vector3(3.5f, 10.5f, 5.5f);

    [Fact]
    public void SavingAtThePauseMenuBringsTheWorldBackInTheNextRunAndResetStartsTheSlotFresh()
    {
        var data = Play.World();
        var env = VoxelPlayEnvironment.instance;
        var player = Host.controller.player;
        env.VoxelPlace(new Vector3(1, 10, 5), Host.voxels["stone"]);
        InteractablesManager.chestManager.OpenChest(ChestAt, 9);
        InteractablesManager.chestManager.ChangeItem(4, Host.items["planks"], 7);
        player.AddItem(Host.items["ore"], -1, 3);
        player.AddItem(Host.items["coal"], -1, 2);
        var smelting = InteractablesManager.smeltingManager;
        smelting.OpenWindow(FurnaceAt);
        var iron = env.craftingRecipeBook.FindSmeltingRecipeByItem(Host.items["ore"]);
        smelting.RecipeSelected(iron, CellState.Normal);
        // Selecting the recipe twice puts two ore in the furnace, and the reload shows one ore and
        // one coal left in the inventory.
        smelting.RecipeSelected(iron, CellState.Normal);
        smelting.AddFuel(0);
        smelting.SmeltingButtonClicked();
        smelting.SmeltingButtonClicked();
        smelting.CloseWindow();
        // After the reload the level reads 2 with exp 0 and 2 points, so this large gain results
        // in exactly one level-up.
        player.AddExperience(100000);
        player.Damage(4, Element.Normal);
        env.VoxelPlace(Door, Host.voxels["door"]);
        env.VoxelPlace(Door + Vector3.up, Host.voxels["door top"]);
        env.GetVoxelIndex(Door, out var chunk, out int index);
        env.GetVoxelIndex(Door + Vector3.up, out var chunk2, out int index2);
        // Both halves are registered with their chunk and index, so one interaction later turns
        // both.
        InteractablesManager.RegisterDoor(Door, chunk, index, Door + Vector3.up, chunk2, index2);

        var menu = Play.Run("wait 1", "key Escape", "tap SaveButton", "tap ExitButton", "tap World0", "show");
        // Continue is offered only because the slot now holds a save.
        Assert.Contains("ContinueButton", menu);
        var slot = Path.Combine(data, "VoxelPlay", "slot0");
        // The save writes the slot's base file plus one file each for inventory, experience and
        // doors.
        foreach (var part in new[] { ".bytes", "Inv", "Exp", "Door" }) Assert.True(File.Exists(slot + part), part);

        // The second program run on the same data folder.
        Host.Start(data);
        var shown = Play.Run("tap World0", "tap ContinueButton", "wait 5", "show");
        env = VoxelPlayEnvironment.instance;
        player = Host.controller.player;
        Assert.Contains("LevelText: 2 Level", shown);
        Assert.Contains("health 17 level 2 exp 0 points 2", shown);
        Assert.Equal("stone", env.GetVoxel(new Vector3(1, 10, 5)).type.name);
        Assert.Equal(("ore", 1), (player.inventory[0].item.name, player.inventory[0].quantity));
        Assert.Equal(("coal", 1), (player.inventory[1].item.name, player.inventory[1].quantity));
        var chests = InteractablesManager.chestManager;
        chests.OpenChest(ChestAt, 9);
        Assert.Equal(("planks", 7), (chests.currentChest.chestInventory[4].item.name, chests.currentChest.chestInventory[4].quantity));
        // The furnace's recipe is not saved: it is found again from its input and smelting goes on.
        var furnace = InteractablesManager.smeltingManager.furnaces[FurnaceAt];
        Assert.Equal((2, true), (furnace.smeltingItemQuantity, furnace.smeltingRunning));
        Assert.Same(env.craftingRecipeBook.FindSmeltingRecipeByItem(Host.items["ore"]), furnace.recipe);
        float progress = furnace.timeTillSmelt;
        Play.Run("wait 1");
        // Progress keeps growing after the load, so smelting goes on in the second run.
        Assert.True(furnace.timeTillSmelt > progress);
        // A loaded door opens both halves again.
        InteractablesManager.Interact(VoxelType.Door, Door, 0);
        // A rotation of 1 on both halves shows that the door opened.
        Assert.Equal((1, 1), (env.GetVoxel(Door).rotation, env.GetVoxel(Door + Vector3.up).rotation));
        // With every mob gone, a save leaves none to come back.
        foreach (var mob in Object.FindObjectsOfType<BasicMob>()) mob.Damage(99, Element.Normal);
        Play.Run("wait 1", "key Escape", "tap SaveButton", "tap ExitButton", "tap World0", "tap ContinueButton", "wait 5");
        Assert.Empty(Object.FindObjectsOfType<BasicMob>());

        Play.Run("key Escape", "tap ResetButton");
        // Reset removes every file of the data folder, not just the current slot's.
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "VoxelPlay")));
        // With the files gone, the menu offers Play instead of Continue.
        Assert.Contains("  PlayButton", Play.Run("tap ExitButton", "tap World0", "show"));
    }

    [Fact]
    public void AnInventoryFileWithoutChestOrFurnaceLoadsNoExpFileStartsAtLevelOneAndAnUnknownMobIsSkipped()
    {
        var data = Play.World();
        var player = Host.controller.player;
        player.AddItem(Host.items["log"], -1, 5);
        player.AddExperience(100000);
        Play.Run("key Escape", "tap SaveButton");
        var slot = Path.Combine(data, "VoxelPlay", "slot0");
        using (var bw = new BinaryWriter(File.Open(slot + "Inv", FileMode.Create)))
            SaveSystem.SaveInventory(bw, player.inventory);
        File.Delete(slot + "Exp");
        using (var bw = new BinaryWriter(File.Open(slot + "Mobs", FileMode.Create)))
        {
            bw.Write(2);
            // The mob file starts with a count, then gives each mob an id, its health, its
            // position and a flag. The "wolf" entry must be skipped when loaded, while the tribal
            // loads with 5 health.
            foreach (var id in new[] { "wolf", "tribal" }) { bw.Write(id); bw.Write(5); SaveSystem.EncodeVector3Binary(bw, new Vector3(3.5f, 10, 3.5f)); bw.Write(false); }
        }

        Host.Start(data);
        var shown = Play.Run("tap World0", "tap ContinueButton", "wait 5", "show");
        Assert.Equal(("log", 5), (Host.controller.player.inventory[0].item.name, Host.controller.player.inventory[0].quantity));
        Assert.Contains("level 1 exp 0 points 0", shown);
        // The loaded tribal counts toward the neutral cap until it dies.
        var tribal = Object.FindObjectsOfType<TribalMob>().Single();
        Assert.Equal((5, 1), (tribal.GetHealth(), MobStarter.neutralMobsCount));
        tribal.Damage(9, Element.Normal);
        // Killing the loaded tribal takes it off the neutral count.
        Assert.Equal(0, MobStarter.neutralMobsCount);
        player = Host.controller.player;
        player.AddExperience(100000);
        // Loading replaces the in-memory state rather than adding to it: 500 experience afterward
        // gives level 2, and the 5 logs are not doubled.
        player.Load(slot);
        player.AddExperience(500);
        Assert.Equal(2, VoxelPlayEnvironment.instance.level);
        Assert.False(player.CheckIfAvailable(Host.items["log"], 6));
    }
}
