/*
 * Plays furnaces through taps on their cells and buttons and reads the text that "show" prints.
 * Fuel and smelting cells are tapped by index, and each furnace position keeps its own state while
 * its window is closed. The middle test builds a Furnace directly and steps it with
 * ProcessSmelting, so each pass's result can be checked exactly. The furnace rules covered are
 * lighting fuel, finishing one item at a time, stopping, refusing a start, and giving items back
 * to their cell, the inventory or the ground.
 */
using System.Linq;
using UnityEngine;
using VoxelPlay;
using Xunit;

/// <summary>Smelting in a furnace, and the furnace rules it rests on.</summary>
public class SmeltingTests
{
    static readonly Vector3 First = new Vector3(0, 10, 3), Second = new Vector3(5, 10, 3);

    /// <summary>
    /// The half-block offset moves the point from the block's corner to its centre.
    /// </summary>
    static void Open(Vector3 furnace) => InteractablesManager.Interact(VoxelType.Furnace, furnace + Vector3.one * 0.5f, 0);

    static bool Has(string id, int quantity) => Host.controller.player.CheckIfAvailable(Host.items[id], quantity);

    /// <summary>The fill a progress bar shows (1 when full, as show leaves it out).</summary>
    static float Bar(string shown, string name)
    {
        // The last match is used, so when the output holds several reports the latest one wins.
        // Invariant culture keeps "0.5" parsing the same in any locale.
        var m = System.Text.RegularExpressions.Regex.Matches(shown, name + @": ([\d.]+)");
        return m.Count == 0 ? 1 : float.Parse(m[m.Count - 1].Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void FurnaceSmeltsOreWithFuelOneByOneKeepsItsStateAndDropsItAllWhenBroken()
    {
        Play.World();
        var player = Host.controller.player;
        player.AddItem(Host.items["ore"], -1, 3);
        player.AddItem(Host.items["coal"], -1, 4);
        player.AddItem(Host.items["meat"], -1, 1);
        Open(First);

        // Two fuel taps move two of the four coal into the furnace, and three smelting taps move
        // all three ore.
        var shown = Play.Run("tap Fuel0", "tap Fuel0", "tap Smelting0", "tap Smelting0", "tap Smelting0", "show");
        Assert.Contains("FurnaceFuel: coal 2", shown);
        Assert.Contains("Fuel0: coal 2", shown);
        Assert.Contains("FurnaceInput: ore 3", shown);
        Assert.Contains("StartText: Start", shown);
        Assert.False(Has("ore", 1));

        shown = Play.Run("tap StartButton", "wait 5", "show");
        // Halfway through, after five seconds, one ore is about half smelted and the first coal is
        // partly burnt.
        Assert.InRange(Bar(shown, "SmeltingProgress"), 0.4f, 0.6f);
        Assert.InRange(Bar(shown, "FuelProgress"), 0.3f, 0.6f);
        Assert.Contains("FurnaceResult: - ", shown);
        shown = Play.Run("wait 6", "show");
        Assert.Contains("FurnaceResult: iron 1", shown);
        Assert.Contains("FurnaceInput: ore 2", shown);
        // Taking the iron gives 10 experience.
        Assert.Contains("exp 10", Play.Run("tap FurnaceResult", "show"));
        Assert.True(Has("iron", 1));

        Play.Run("tap FurnaceCloseButton");
        Host.env.playerLevel.AddExperience(500);
        Open(Second);
        shown = Play.Run("tap Smelting1", "show");
        Assert.Contains("FurnaceInput: meat 1 Upgradeable", shown);
        // The meat recipe is upgradeable, and its condition asks for level 2 and 1 experience,
        // which the 500 experience meets.
        Assert.Contains("ConditionText: 2 Level 1 EXP", shown);
        shown = Play.Run("tap StartButton", "tap Smelting1", "show", "tap FurnaceCloseButton");
        // Starting the upgradeable recipe takes a point and lights no fuel, and the meat no longer
        // shows as upgradeable.
        Assert.Contains("points 1", shown);
        Assert.Contains("FurnaceInput: meat 1\n", shown);
        Assert.Contains("FurnaceFuel: - ", shown);

        Open(First);
        shown = Play.Run("show");
        Assert.Contains("FurnaceInput: ore 2", shown);
        Assert.Contains("FurnaceResult: - ", shown);
        // The first furnace kept its input and its partly burnt fuel while it was closed.
        Assert.InRange(Bar(shown, "FuelProgress"), 0.1f, 0.9f);
        shown = Play.Run("tap Fuel0", "tap Fuel0", "wait 10", "show", "tap FurnaceCloseButton");
        Assert.Contains("FurnaceInput: ore 1", shown);
        Assert.Contains("FurnaceFuel: coal 1", shown);
        Assert.Contains("FurnaceResult: iron 1", shown);
        InteractablesManager.DestroyVoxel(VoxelType.Furnace, First);
        var drops = Object.FindObjectsOfType<RecoverableVoxel>().Select(d => d.item.id + " " + d.quantity).OrderBy(d => d);
        // Breaking the furnace drops every stack it holds: fuel, result and input.
        Assert.Equal(new[] { "coal 1", "iron 1", "ore 1" }, drops);
    }

    [Fact]
    public void AFurnaceLightsANewUnitWhenTheLastIsSpentAndStopsWhenNeitherFuelNorInputIsLeft()
    {
        Play.World();
        var iron = Host.book.smeltingRecipes[0].recipePage[0];
        iron.SetResult();
        var f = new Furnace(First) { recipe = iron, smeltingItem = Host.items["ore"], smeltingItemQuantity = 1, fuel = Host.items["planks"], fuelQuantity = 2 };
        // The first pass lights one plank, which gives a fuel left and durability of 4, and leaves
        // 0.5 until the ore is smelted.
        Assert.True(f.StartSmelt());
        Assert.True(f.ProcessSmelting(1, 0.5f));
        Assert.Equal((4f, 4f, 1, 0.5f), (f.fuelLeft, f.fuelDurabity, f.fuelQuantity, f.timeTillSmelt));
        Assert.True(f.ProcessSmelting(1, 0.5f));
        Assert.Equal((Host.items["iron"], 1, 0), (f.resultSlot, f.resultQuantity, f.smeltingItemQuantity));
        // The second pass finishes the ore: the iron goes into the result slot and the recipe is
        // cleared.
        Assert.Null(f.recipe);

        for (int i = 0; i < 2; i++) Assert.True(f.ProcessSmelting(1, 0.5f));
        Assert.False(f.ProcessSmelting(1, 0.5f));
        // With no input left, two more passes still return true while the lit plank burns, the
        // third returns false, and the spare plank is never lit.
        Assert.Equal(1, f.fuelQuantity);

        f = new Furnace(First) { recipe = iron, smeltingItem = Host.items["ore"], smeltingItemQuantity = 3, fuel = Host.items["planks"], fuelQuantity = 1, resultSlot = Host.items["cooked meat"], resultQuantity = 1 };
        f.StartSmelt();
        // A result slot holding another item stops the furnace before any fuel is lit.
        Assert.False(f.ProcessSmelting(1, 0.5f));
        Assert.Equal((1, 0f), (f.fuelQuantity, f.timeTillSmelt));

        f = new Furnace(First) { recipe = iron, smeltingItem = Host.items["ore"], smeltingItemQuantity = 3, fuel = Host.items["planks"], fuelQuantity = 1, resultSlot = Host.items["iron"], resultQuantity = 64 };
        f.StartSmelt();
        // A result slot at 64 is treated as full, so no pass runs.
        Assert.False(f.ProcessSmelting(1, 0.5f));
    }

    [Fact]
    public void FuelGoesBackToItsCellOrTheInventoryAnotherRecipeGivesTheOldInputBackAndARefusedOneStartsNothing()
    {
        Play.World();
        var player = Host.controller.player;
        player.AddItem(Host.items["coal"], -1, 2);
        player.AddItem(Host.items["log"], -1, 1);
        player.AddItem(Host.items["ore"], -1, 2);
        player.AddItem(Host.items["meat"], -1, 1);
        Host.env.playerLevel.AddExperience(500);
        var smelting = InteractablesManager.smeltingManager;
        Open(First);

        Play.Run("tap Fuel0", "tap Fuel1");
        // Only the first fuel tap is accepted, so the furnace holds one coal.
        Assert.Equal((Host.items["coal"], 1), (smelting.currentFurnace.fuel, smelting.currentFurnace.fuelQuantity));
        // Taking the fuel back puts it into the cell it came from, which shows coal 2 again.
        Assert.Contains("Fuel0: coal 2", Play.Run("tap FurnaceFuel", "show"));
        Assert.True(Has("coal", 2));
        Assert.Null(smelting.currentFurnace.fuel);
        Play.Run("tap Fuel0", "tap Fuel0");
        player.AddItem(Host.items["stone"], -1, 1);
        Play.Run("tap FurnaceFuel");
        Assert.Equal(Host.items["stone"], player.inventory[0].item);
        Assert.True(Has("coal", 1) && !Has("coal", 2));
        // With slot 0 now holding stone, taking the fuel back leaves the stone in place, and one
        // coal ends up in the inventory while one stays in the furnace.
        Assert.Equal(1, smelting.currentFurnace.fuelQuantity);

        Play.Run("tap Smelting0", "tap Smelting0", "tap Smelting1");
        Assert.True(Has("ore", 2));
        // Picking the meat recipe gives both ore back and sets meat with a quantity of 0.
        Assert.Equal((Host.items["meat"], 0), (smelting.currentFurnace.smeltingItem, smelting.currentFurnace.smeltingItemQuantity));
        Play.Run("tap Smelting0", "tap FurnaceInput");
        Assert.True(Has("ore", 2));
        Assert.Null(smelting.currentFurnace.recipe);
        // Clearing the input removes the recipe and locks the start button.
        Assert.Contains("StartText: Locked", Play.Run("show"));

        smelting.currentFurnace.SetResult(new InventoryItem(Host.items["iron"], 1));
        Play.Run("tap Smelting1", "tap StartButton");
        Assert.Null(smelting.currentFurnace.recipe);
        // With iron in the result slot, starting the meat recipe is refused: no recipe is kept and
        // no level point is spent.
        Assert.Equal(2, Host.env.levelPoints);

        // Started again while the loop waits after its last pass, the furnace runs at one speed.
        Play.Run("tap FurnaceCloseButton");
        Open(Second);
        var f = smelting.currentFurnace;
        Play.Run("tap Fuel1", "tap Smelting0", "tap StartButton", "tap FurnaceInput");
        // Waits up to ten seconds for the first run to end before starting again.
        for (int i = 0; i < 100 && f.smeltingRunning; i++) Play.Run("wait 0.1");
        Play.Run("tap Fuel0", "tap Smelting0", "tap StartButton", "wait 2");
        // After two seconds the remaining time shows that a single loop is running, not two.
        Assert.InRange(f.timeTillSmelt, 0.1f, 0.35f);

        // Input, or fuel whose cell has since filled up, taken back into a full inventory is dropped.
        int Dropped(string id) => Object.FindObjectsOfType<RecoverableVoxel>().Single(d => d.item == Host.items[id]).quantity;
        Play.Run("tap Smelting0");
        // Twenty-four stacks of 64 stone leave no room in the inventory.
        for (int i = 0; i < 24; i++) player.AddItem(Host.items["stone"], -1, 64);
        Play.Run("tap FurnaceInput", "tap Fuel2");
        Assert.Equal(1, Dropped("ore"));
        // The coal fills the fuel cell, so the fuel taken back from the furnace is dropped.
        player.AddItem(Host.items["coal"], -1, 64);
        Play.Run("tap FurnaceFuel");
        Assert.Equal(1, Dropped("coal"));
    }
}
