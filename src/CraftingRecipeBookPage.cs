/*
 * A page is a list of recipes sharing a grid side length, category and level. Its lookups scan
 * recipePage in order and return the first recipe matching an input item, a filled grid, an
 * ingredient or a result. When nothing matches they return null or InventoryItem.Null.
 */
using System;
using UnityEngine;
using VoxelPlay;


[Serializable]
[UnityEngine.CreateAssetMenu(fileName = "RecipeBookPage", menuName = "Crafting recipe book page", order = 3)]
public class CraftingRecipeBookPage : ScriptableObject
{
    public Category category;

    public int level;


    public CraftingRecipe[] recipePage;
    public int size;

    public ItemDefinition SearchInSize(ItemDefinition item)
    {
        // A page of size 1 never answers single-item searches.
        if (size == 1 || recipePage == null || recipePage.Length == 0)
        {
            return null;
        }

        int index = -1;
        for (int i = 0; i < recipePage.Length; i++)
        {
            if (recipePage[i].Compare(item))
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            return recipePage[index].GetResult();
        }

        return null;
    }

    public InventoryItem SearchInSize(InventoryItem[] grid)
    {
        // The grid must hold exactly size*size cells, so a 2x2 page rejects a 9-cell grid at once.
        if (grid.Length != size * size || recipePage == null || recipePage.Length == 0)
        {
            return InventoryItem.Null;
        }

        int index = -1;
        for (int i = 0; i < recipePage.Length; i++)
        {
            if (recipePage[i].Compare(grid))
            {
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            // Compare has just set this recipe's ratio, so the returned item is already scaled by
            // it.
            return recipePage[index].GetResultItem();
        }

        return InventoryItem.Null;
    }

    public CraftingRecipe FindRecipeByItem(ItemDefinition item)
    {
        if (recipePage != null && recipePage.Length > 0)
        {
            for (int i = 0; i < recipePage.Length; i++)
            {
                if (recipePage[i].CompareIngridients(item))
                {
                    return recipePage[i];
                }
            }
        }
        return null;
    }

    public CraftingRecipe FindRecipeByResult(ItemDefinition item)
    {
        if (recipePage != null && recipePage.Length > 0)
        {
            for (int i = 0; i < recipePage.Length; i++)
            {
                if (recipePage[i].CompareResult(item))
                {
                    return recipePage[i];
                }
            }
        }
        return null;
    }
}
