/*
 * Exercises the inventory window and chests through taps and "drop From To" moves, reading slots
 * from the show output as "Slot: item count" lines and checking totals with CheckIfAvailable.
 * Moves between slots swap or merge up to the stack limit, and dropping on "-" throws a stack
 * away. Dropped finds the first pickup of an item lying in the scene, for things thrown away or
 * left by a broken chest.
 */
using System.Linq;
using UnityEngine;
using VoxelPlay;
using Xunit;

/// <summary>The inventory window and chests, and the moves they rest on.</summary>
public class InventoryTests
{
    static Player Player => Host.controller.player;

    /// <summary>
    /// Position, rotation and camera rotation in one string, so a single comparison tells whether
    /// any of them changed.
    /// </summary>
    static string Pose => $"{Host.controller.transform.position} {Host.controller.transform.rotation} {Host.controller.camera.transform.localRotation}";

    static RecoverableVoxel Dropped(string id) =>
        Object.FindObjectsOfType<RecoverableVoxel>().FirstOrDefault(r => r.item == Host.items[id]);

    [Fact]
    public void InventoryWindowHoldsTheViewMovesSwapsThrowsAwayAndNamesItems()
    {
        Play.World();
        Player.AddItem(Host.items["dirt"], -1, 10);
        Player.AddItem(Host.items["planks"], -1, 5);

        Play.Run("tap InventoryButton");
        var pose = Pose;
        // With the window open, touch pad and stick input leave the pose unchanged.
        Play.Run("drag TouchPad 60 -300 0.5", "drag Stick 0 50 0.5", "wait 0.5");
        Assert.Equal(pose, Pose);

        var shown = Play.Run("drop Hotbar0 Slot5", "show");
        Assert.Contains("Hotbar0: - ", shown);
        Assert.Contains("Slot5: dirt 10", shown);

        // Dropping onto an occupied slot swaps: the planks go to Slot5 and the dirt back to
        // Hotbar1.
        shown = Play.Run("drop Hotbar1 Slot5", "show");
        Assert.Contains("Hotbar1: dirt 10", shown);
        Assert.Contains("Slot5: planks 5", shown);

        // Dropping on "-" throws the whole stack away as one pickup of 5.
        shown = Play.Run("drop Slot5 -", "show");
        Assert.Contains("Slot5: - ", shown);
        Assert.Equal(5, Dropped("planks").quantity);
        Assert.False(Player.CheckIfAvailable(Host.items["planks"], 1));

        // Selecting shows the item's name, which is gone 3 seconds later.
        shown = Play.Run("tap Hotbar1", "show");
        Assert.Contains("ItemNameText: Dirt", shown);
        Assert.Contains("Hotbar1: dirt 10 selected", shown);
        Assert.DoesNotContain("ItemNameText", Play.Run("wait 3", "show"));

        // After closing, the same input moves the view again.
        shown = Play.Run("tap CloseButton", "drag TouchPad 60 -300 0.5", "drag Stick 0 50 0.5", "wait 0.5", "show");
        Assert.DoesNotContain("[InventoryWindow]", shown);
        Assert.NotEqual(pose, Pose);
    }

    [Fact]
    public void ChestOpensItsVoxelsSlotsMovesBothWaysKeepsWhatIsLeftAndDropsItWhenBroken()
    {
        Play.World();
        Player.AddItem(Host.items["planks"], -1, 5);
        Player.AddItem(Host.items["dirt"], -1, 3);
        // Stand before the chest at (2,10,3) and look down at it.
        Host.controller.transform.position = new Vector3(2.5f, 10.89f, 2);
        Host.controller.camera.transform.localRotation = Quaternion.Euler(45, 0, 0);

        // The chest opens with nine slots, Chest0 to Chest8.
        var shown = Play.Run("wait 0.1", "tap ActionButton", "show");
        Assert.Contains("Chest8: - ", shown);
        Assert.DoesNotContain("Chest9", shown);

        // The second drop onto Chest4 swaps, so the dirt stays in the chest and the planks return
        // to Hotbar1.
        shown = Play.Run("drop Hotbar0 Chest4", "drop Hotbar1 Chest4", "show");
        Assert.Contains("Chest4: dirt 3", shown);
        Assert.Contains("Hotbar1: planks 5", shown);
        Assert.Contains("Hotbar0: - ", shown);

        Assert.DoesNotContain("[InventoryWindow]", Play.Run("tap CloseButton", "show"));
        // Opening again shows the dirt kept in the chest.
        shown = Play.Run("tap ActionButton", "show");
        Assert.Contains("Chest4: dirt 3", shown);

        // Seven seconds of holding breaks the chest, dropping its dirt and the chest item itself.
        Play.Run("tap CloseButton", "hold ActionButton 7");
        Assert.True(Host.env.GetVoxel(new Vector3(2.5f, 10.5f, 3.5f)).isEmpty);
        Assert.Equal(3, Dropped("dirt").quantity);
        Assert.NotNull(Dropped("chest"));
    }

    [Fact]
    public void MergesStopAtTheStackLimitAndMovesAcrossTheChestKeepTheCounts()
    {
        Play.World();
        var dirt = Host.items["dirt"];
        var planks = Host.items["planks"];
        var chests = InteractablesManager.chestManager;
        // The dirt totals 70, split as 60 in slot 0 and 10 in slot 5.
        Player.inventory[0].ChangeItem(dirt, 60);
        Player.inventory[5].ChangeItem(dirt, 10);
        Player.AddItemCount("dirt", 70);
        Player.AddItem(planks, -1, 5);

        // Merging Slot5 into Hotbar0 stops at 64, 60 + 4, leaving 6, and the total stays 70.
        var shown = Play.Run("tap InventoryButton", "drop Slot5 Hotbar0", "show");
        Assert.Contains("Hotbar0: dirt 64", shown);
        Assert.Contains("Slot5: dirt 6", shown);
        Assert.True(Player.CheckIfAvailable(dirt, 70));
        Assert.False(Player.CheckIfAvailable(dirt, 71));

        // Chest slot 2 is UI index 2 + offset; the player's moves take the slot index.
        chests.OpenChest(new Vector3(2.5f, 10.5f, 3.5f), 9);
        // Chest slot 2 holds 62, so it takes 2 of slot 5's 6: the chest has 64, the slot 4, and
        // the player's total drops to 68.
        chests.ChangeItem(2, dirt, 62);
        Player.SwitchItems(5, false, 2, true);
        Assert.Equal(64, chests.GetItemQuantity(2));
        Assert.Equal(4, Player.inventory[5].quantity);
        Assert.True(Player.CheckIfAvailable(dirt, 68));
        Assert.False(Player.CheckIfAvailable(dirt, 69));

        // The planks swap into Chest2 and its 64 dirt comes to Hotbar1: 64 + 4 + 64 = 132.
        shown = Play.Run("drop Hotbar1 Chest2", "show");
        Assert.Contains("Chest2: planks 5", shown);
        Assert.Contains("Hotbar1: dirt 64", shown);
        Assert.True(Player.CheckIfAvailable(dirt, 132));
        Assert.False(Player.CheckIfAvailable(planks, 1));
        // Removing more than there is removes all of it.
        Player.RemoveItem("dirt", 200);
        Assert.False(Player.CheckIfAvailable(dirt, 1));
    }

    [Fact]
    public void ThrowingAwayDropsTheWholeStackAndEachPositionKeepsItsOwnChest()
    {
        Play.World();
        var dirt = Host.items["dirt"];
        var chests = InteractablesManager.chestManager;
        var here = Host.controller.transform.position;
        var a = new Vector3(2.5f, 10.5f, 3.5f);
        // Each position keeps its own chest: opening another position with size 4 gives a new,
        // empty 4-slot chest.
        chests.OpenChest(a, 9);
        chests.ChangeItem(0, dirt, 7);
        chests.ChangeItem(1, Host.items["planks"], 2);

        chests.OpenChest(new Vector3(5.5f, 10.5f, 5.5f), 4);
        Assert.Equal(4, chests.currentChest.size);
        Assert.True(chests.currentChest.chestInventory.All(c => c.IsEmpty()));

        // Reopening the first position with size 4 keeps the 9 slots it was opened with.
        chests.OpenChest(a, 4);
        Assert.Equal(9, chests.currentChest.size);
        // Throwing away chest slot 0 drops all 7 dirt as one pickup.
        Player.ThrowAwayItems(true, 0, here);
        Assert.True(chests.currentChest.chestInventory[0].IsEmpty());
        Assert.Equal(7, Dropped("dirt").quantity);

        // Respawning empties the player's inventory.
        Player.AddItem(dirt, -1, 3);
        Player.RespawnAtSpawnPoint();
        Assert.False(Player.CheckIfAvailable(dirt, 1));
    }
}
