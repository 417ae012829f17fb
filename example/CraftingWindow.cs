using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The crafting window as the World scene holds it: the grid with its cells and result slot, one
/// recipe list per crafting category, and the unlock and close buttons.
/// </summary>
public static partial class Host
{
    static InventoryCellUI cellPrefab;

    /// <summary>The slot the recipe and fuel lists copy, kept under the prefab root.</summary>
    static InventoryCellUI CellPrefab => cellPrefab ? cellPrefab : cellPrefab = Cell("CellPrefab", prefabs);

    static partial void BuildCraftingWindow(Transform ui)
    {
        var canvas = NewCanvas("CraftingWindow", ui, false);
        var w = canvas.transform;
        var grid = canvas.gameObject.AddComponent<CraftingGridUI>();
        grid.gridCanvas = canvas;
        grid.gridLayout = Add<GridLayoutGroup>(Node("CraftingGrid", w, 300, 300));
        var cells = new InventoryCellUI[9];
        for (int i = 0; i < cells.Length; i++)
            cells[i] = Cell("CraftCell" + i, grid.gridLayout.transform, 240 + 60 * (i % 3), 360 - 60 * (i / 3));
        Set(grid, "cells", cells);
        Set(grid, "resultCell", Cell("CraftResult", w, 500, 300));
        var lists = new[] { Category.Materials, Category.Building, Category.Tools };
        grid.categories = new CategoryUI[lists.Length];
        for (int i = 0; i < lists.Length; i++)
            grid.categories[i] = Add<CategoryUI>(Node(lists[i].ToString(), w, 800, 420 - 100 * i), c =>
            {
                c.category = lists[i];
                c.cellPrefab = CellPrefab.gameObject;
            });
        NewButton("UnlockButton", w, grid.UnlockRecipe, 500, 200);
        NewButton("CraftingCloseButton", w, grid.CloseWindow, 1150, 500);
    }
}
