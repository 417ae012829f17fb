using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;

/// <summary>
/// A list of one category's recipes from the environment's recipe book, one cell per recipe
/// showing its result and state. A click reports the recipe's place in the list.
/// </summary>
public class CategoryUI : MonoBehaviour
{
    public Category category;
    public GameObject cellPrefab;
    public Action<int> recipeClicked;

    [NonSerialized] public List<CraftingRecipe> cellsRecipe;
    [NonSerialized] public InventoryCellUI[] cells;

    public void AddCells()
    {
        cellsRecipe = VoxelPlayEnvironment.instance.craftingRecipeBook.GetCategory(category);
        cells = new InventoryCellUI[cellsRecipe.Count];
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = InventoryCellUI.Create(cellPrefab, transform, name, i, index => recipeClicked?.Invoke(index));
            cells[i].ChangeItem(cellsRecipe[i].GetResultItemIcon(), cellsRecipe[i].quantity, cellsRecipe[i].quantity > 1, 1);
            // A recipe that costs nothing is open from the start.
            if (cellsRecipe[i].cost <= 0) cellsRecipe[i].UnlockRecipe();
        }
        // Paying for a recipe changes the points, so the states are redrawn then.
        VoxelPlayEnvironment.instance.LevelPointsChanged += UpdateLevel;
        UpdateLevel();
    }

    public void DisableCategory()
    {
        gameObject.SetActive(false);
    }

    public void EnableCategory()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows only the recipes that fit a grid of this side (smelting recipes have size 1) and sets
    /// every cell to what its recipe allows now, as the window opens.
    /// </summary>
    public void SelectSize(int size = 1)
    {
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i].gameObject.SetActive(cellsRecipe[i].size <= size);
        }
        UpdateLevel();
    }

    /// <summary>
    /// An unlocked recipe is Normal when the player has its ingredients, else NoRes. A locked one
    /// is Upgradeable once the player's level reaches the recipe's, else Locked.
    /// </summary>
    public void UpdateLevel()
    {
        VoxelPlayEnvironment env = VoxelPlayEnvironment.instance;
        for (int i = 0; i < cells.Length; i++)
        {
            CraftingRecipe recipe = cellsRecipe[i];
            if (recipe.isUnlocked)
            {
                cells[i].ChangeState(env.playerInventory.CheckIfCanCraft(recipe) ? CellState.Normal : CellState.NoRes);
            }
            else
            {
                cells[i].ChangeState(env.level >= recipe.level ? CellState.Upgradeable : CellState.Locked);
            }
        }
    }

    public void SelectItem(int index, bool selected)
    {
        cells[index].selection.enabled = selected;
    }
}
