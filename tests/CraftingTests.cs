/*
 * Opens the crafting window with InteractablesManager.Interact on the table at Table and reads its
 * state from the lines "show" prints, each "Name: item count flags". The last argument of Interact
 * sets the grid: 3 shows cells up to CraftCell8 and the tool tab, while 2 shows neither CraftCell4
 * nor Tools0. Taps choose recipes, craft and unlock them. The later tests call the recipe book and
 * CraftingRecipe directly to check matching, how many times a recipe fits and unlocking with level
 * points.
 */
using System.Linq;
using UnityEngine;
using VoxelPlay;
using Xunit;

/// <summary>Crafting at a table, and the recipe rules it rests on.</summary>
public class CraftingTests
{
    /// <summary>
    /// Centre of the crafting table cell; it is only passed to Interact.
    /// </summary>
    static readonly Vector3 Table = new Vector3(-1.5f, 10.5f, 3.5f);

    static bool Has(string id, int quantity) => Host.controller.player.CheckIfAvailable(Host.items[id], quantity);

    [Fact]
    public void TableCraftsPlanksFromLogsMarksMissingCellsAndUnlocksARecipeWithPoints()
    {
        Play.World();
        Host.controller.player.AddItem(Host.items["log"], -1, 2);
        // Two logs are given, then a 3-wide table is opened.
        InteractablesManager.Interact(VoxelType.CraftingTable, Table, 3);

        // The first show lists the planks recipe as 4 planks with every cell, CraftCell8 among
        // them, marked "-"; after choosing it, CraftCell0 holds a log.
        var shown = Play.Run("show", "tap Materials0", "show");
        Assert.Contains("CraftCell8: -", shown);
        Assert.Contains("Materials0: planks 4\n", shown);
        Assert.Contains("CraftCell0: log", shown);
        Assert.Contains("CraftResult: planks 4\n", shown);

        // Crafting once uses one of the two logs, adds 4 planks and 10 experience, and empties the
        // result slot.
        shown = Play.Run("tap CraftResult", "show");
        Assert.True(Has("planks", 4) && Has("log", 1) && !Has("log", 2));
        Assert.Contains("exp 10", shown);
        Assert.Contains("CraftResult: -", shown);

        // The pickaxe recipe is checked cell by cell against the single log: CraftCell4 takes it
        // and shows no flag, CraftCell7 and the result carry NoRes, and tapping the result crafts
        // nothing.
        shown = Play.Run("tap Tools0", "show", "tap CraftResult");
        Assert.Contains("CraftCell4: log \n", shown);
        Assert.Contains("CraftCell7: log  NoRes", shown);
        Assert.Contains("CraftResult: pickaxe  NoRes", shown);
        Assert.False(Has("pickaxe", 1));

        Assert.Contains("Building1: chest  Locked", Play.Run("show"));
        Host.env.playerLevel.AddExperience(500);
        Host.env.levelPoints = 1;
        // With 500 experience and one point, the first unlock tap makes the chest Upgradeable; a
        // second tap with 2 points unlocks it, shows NoRes for lack of planks and leaves 0 points.
        shown = Play.Run("tap Building1", "tap UnlockButton", "show");
        Assert.Contains("Building1: chest  Upgradeable selected", shown);
        Assert.Contains("CraftResult: chest  Upgradeable", shown);
        Host.env.levelPoints = 2;
        shown = Play.Run("tap UnlockButton", "show");
        Assert.Contains("Building1: chest  NoRes selected", shown);
        Assert.Contains("points 0", shown);

        // Chosen again without resources after the stock dropped, the recipe crafts nothing.
        Play.Run("tap Materials0");
        // The planks recipe is chosen while a log remains, then the log is removed and the points
        // cleared, so choosing the recipe again finds no resources and the planks stay at 4.
        Host.controller.player.RemoveItem("log", 1);
        Host.env.levelPoints = 0;
        Play.Run("tap Materials0", "tap CraftResult");
        Assert.False(Has("planks", 5));

        // Closing removes the window from the output.
        Assert.DoesNotContain("[CraftingWindow]", Play.Run("tap CraftingCloseButton", "show"));
    }

    [Fact]
    public void ASmallerRecipeFillsTheGridRowByRowChecksEachCellAgainstTheRunningTotalAndDropsWhatDoesNotFit()
    {
        Play.World();
        var player = Host.controller.player;
        player.AddItem(Host.items["planks"], -1, 3);
        // A 2-wide table shows neither CraftCell4 nor the tool tab.
        InteractablesManager.Interact(VoxelType.CraftingTable, Table, 2);
        var shown = Play.Run("show");
        Assert.DoesNotContain("CraftCell4", shown);
        Assert.DoesNotContain("Tools0", shown);

        InteractablesManager.Interact(VoxelType.CraftingTable, Table, 3);
        // In the 3-wide grid, a 2×2 recipe fills cells 0 and 1, then 3 and 4, skipping 2; three
        // planks cover the first three cells and CraftCell4 is NoRes.
        shown = Play.Run("tap Building0", "show");
        foreach (var cell in new[] { 0, 1, 3 }) Assert.Contains($"CraftCell{cell}: planks \n", shown);
        Assert.Contains("CraftCell4: planks  NoRes", shown);
        Assert.Contains("CraftCell2: -", shown);

        // Planks now total 62 and 22 stacks of stone and the logs take the other slots, so 4 new
        // planks top the stack to 64 and the 2 that do not fit are dropped as one pickup.
        player.AddItem(Host.items["planks"], -1, 59);
        for (int i = 0; i < 22; i++) player.AddItem(Host.items["stone"], -1, 64);
        player.AddItem(Host.items["log"], -1, 2);
        InteractablesManager.Interact(VoxelType.CraftingTable, Table, 3);
        Play.Run("tap Materials0", "tap CraftResult");
        var drop = Object.FindObjectsOfType<RecoverableVoxel>().Single();
        Assert.Equal((Host.items["planks"], 2), (drop.item, drop.quantity));
        Assert.True(Has("planks", 64) && Has("log", 1));
    }

    [Fact]
    public void TheBookFindsTheRecipeOnAGridAndCountsHowManyTimesItFits()
    {
        Play.World();
        var book = Host.book;
        InventoryItem Of(string id, int n) => id == null ? InventoryItem.Null : new InventoryItem(Host.items[id], n);
        InventoryItem[] Grid(params (string, int)[] cells) => cells.Select(c => Of(c.Item1, c.Item2)).ToArray();

        // GetSizeIndex gives 2 for 9 cells and 3 for (3, 9); (4, 9) and 0 cells give -1.
        Assert.Equal(2, book.GetSizeIndex(9));
        Assert.Equal(3, book.GetSizeIndex(3, 9));
        Assert.Equal(-1, book.GetSizeIndex(4, 9));
        Assert.Equal(-1, book.GetSizeIndex(0));

        // Five logs in a 2×2 grid make the planks recipe five times: 5 × 4 = 20; two logs side by
        // side match no recipe.
        var planks = book.SearchInSize(Grid(("log", 5), (null, 0), (null, 0), (null, 0)));
        Assert.Equal((Host.items["planks"], 20), (planks.item, planks.quantity));
        Assert.True(book.SearchInSize(Grid(("log", 1), ("log", 1), (null, 0), (null, 0))).IsEmpty());

        // The door needs six planks in two columns; the smallest count of any cell, 2, gives 2
        // doors.
        var door = Grid(("planks", 3), ("planks", 2), (null, 0), ("planks", 2), ("planks", 2), (null, 0), ("planks", 2), ("planks", 2), (null, 0));
        Assert.Equal((Host.items["door"], 2), (book.SearchInSize(door).item, book.SearchInSize(door).quantity));
        door[0].quantity = 2;
        door[1].quantity = 3;
        Assert.True(book.SearchInSize(door).IsEmpty());

        // A size-1 recipe needing 2 logs rejects one log, and also a four-cell grid holding 2
        // logs, so Compare checks both the count and the grid size.
        var two = ScriptableObject.CreateInstance<CraftingRecipe>();
        (two.size, two.ingredientsID, two.recipe, two.quantityIngridients) = (1, new[] { "log" }, new[] { 0 }, new[] { 2 });
        Assert.False(two.Compare(Grid(("log", 1))));
        Assert.False(two.Compare(Grid(("log", 2), (null, 0), (null, 0), (null, 0))));
    }

    [Fact]
    public void UnlockRecipeNeedsTheLevelAndThePointsAndPaysOnceWhileAFreeRecipeOpensAtOnce()
    {
        Play.World();
        var env = Host.env;
        var chest = Host.book.GetCategory(Category.Building).Single(r => r.id == "chest");
        // Five points do not unlock the chest at the starting level.
        env.levelPoints = 5;
        chest.UnlockRecipe();
        Assert.False(chest.isUnlocked);

        // At level 2 with 3 points, two calls unlock it once and take 2 points, leaving 1.
        env.level = 2;
        env.levelPoints = 3;
        chest.UnlockRecipe();
        chest.UnlockRecipe();
        Assert.True(chest.isUnlocked);
        Assert.Equal(1, env.levelPoints);

        // A new recipe with level 9 and no cost set unlocks at once.
        var free = ScriptableObject.CreateInstance<CraftingRecipe>();
        free.level = 9;
        free.UnlockRecipe();
        Assert.True(free.isUnlocked);
    }
}
