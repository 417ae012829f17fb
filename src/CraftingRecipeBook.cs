/*
 * Groups recipe pages into smelting pages and all other pages, and answers lookups over them. Grid
 * searches try, in list order, every page whose cell count matches the grid until one returns a
 * result. Category queries flatten the recipes of matching pages into a new list. Smelting lookups
 * scan smeltingRecipes and return the first hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;

[UnityEngine.CreateAssetMenu(fileName = "RecipeBook", menuName = "Crafting recipe book", order = 1)]
public class CraftingRecipeBook : ScriptableObject
{
    public List<CraftingRecipeBookPage> smeltingRecipes;
    public List<CraftingRecipeBookPage> allRecipes;

    /// <summary>
    /// Compares the page's side length directly, unlike GetSizeIndex, which compares cell counts.
    /// </summary>
    public CraftingRecipeBookPage GetSize(int size)
    {
        for (int i = 0; i < allRecipes.Count; i++)
        {
            if (allRecipes[i].size == size)
            {
                return allRecipes[i];
            }
        }
        return null;
    }

    public int GetSizeIndex(int size)
    {
        return GetSizeIndex(0, size);
    }

    /// <summary>
    /// Here size is a cell count, so a 3x3 page matches 9. Returns the first page index from
    /// startIndex whose size squared equals it, or -1 when none does or startIndex is out of range.
    /// </summary>
    public int GetSizeIndex(int startIndex, int size)
    {
        if (startIndex >= 0 && startIndex < allRecipes.Count)
        {
            if (size >= 1)
            {
                for (int i = startIndex; i < allRecipes.Count; i++)
                {
                    if (allRecipes[i].size * allRecipes[i].size == size)
                    {
                        return i;
                    }
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Setting index to -1 after a hit ends the loop. Otherwise the search resumes one past the
    /// last page, so several pages of the same size are tried in turn.
    /// </summary>
    public InventoryItem SearchInSize(InventoryItem[] grid)
    {
        int index = GetSizeIndex(grid.Length);
        if (index == -1 || allRecipes[index] == null)
        {
            return InventoryItem.Null;
        }
        InventoryItem result;
        do
        {
            result = allRecipes[index].SearchInSize(grid);
            if (!result.IsEmpty())
            {
                index = -1;
            }
            else
            {
                index = GetSizeIndex(index + 1, grid.Length);
            }
        }
        while (index != -1);

        return result;
    }

    /// <summary>
    /// The non-smelting branch skips any page in allRecipes tagged Smelting.
    /// </summary>
    public List<CraftingRecipe> GetCategory(bool isSmelting)
    {
        List<CraftingRecipe> result = new List<CraftingRecipe>();
        if (isSmelting)
        {
            for (int i = 0; i < smeltingRecipes.Count; i++)
            {
                result.AddRange(smeltingRecipes[i].recipePage);
            }
        }
        else
        {
            for (int i = 0; i < allRecipes.Count; i++)
            {
                if (allRecipes[i].category != Category.Smelting)
                {
                    result.AddRange(allRecipes[i].recipePage);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Smelting always reads smeltingRecipes, whatever the category tags in allRecipes say.
    /// </summary>
    public List<CraftingRecipe> GetCategory(Category category)
    {
        List<CraftingRecipe> result = new List<CraftingRecipe>();
        if (category == Category.Smelting)
        {
            for (int i = 0; i < smeltingRecipes.Count; i++)
            {
                result.AddRange(smeltingRecipes[i].recipePage);
            }
        }
        else
        {
            for (int i = 0; i < allRecipes.Count; i++)
            {
                if (allRecipes[i].category == category)
                {
                    result.AddRange(allRecipes[i].recipePage);
                }
            }
        }
        return result;
    }

    public void FindRecipe(ItemDefinition[,] grid)
    {

    }

    public ItemDefinition SearchSmelting(ItemDefinition item)
    {
        for (int i = 0; i < smeltingRecipes.Count; i++)
        {
            ItemDefinition result = smeltingRecipes[i].SearchInSize(item);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Both smelting finders stop at the first page with a match, so when recipes share an
    /// ingredient or result, the one on the earlier page wins.
    /// </summary>
    public CraftingRecipe FindSmeltingRecipeByItem(ItemDefinition item)
    {
        if (smeltingRecipes != null && smeltingRecipes.Count > 0)
        {
            for (int i = 0; i < smeltingRecipes.Count; i++)
            {
                CraftingRecipe result = smeltingRecipes[i].FindRecipeByItem(item);
                if (result)
                {
                    return result;
                }
            }
        }
        return null;
    }

    public CraftingRecipe FindSmeltingRecipeByResult(ItemDefinition item)
    {
        if (smeltingRecipes != null && smeltingRecipes.Count > 0)
        {
            for (int i = 0; i < smeltingRecipes.Count; i++)
            {
                CraftingRecipe result = smeltingRecipes[i].FindRecipeByResult(item);
                if (result)
                {
                    return result;
                }
            }
        }
        return null;
    }
}
