/*
 * Recipe asset describing a square grid of ingredient slots. recipe holds, per cell, an index into
 * ingredientsID or -1, and quantityIngridients holds that cell's amount. Item definitions for
 * ingredients and the result are looked up by id on first use and cached in non-serialized fields.
 * Compare(InventoryItem[]) matches a filled grid and records in ratio how many times it can be
 * crafted; GetQuantity and GetResultItem scale the output by it.
 */
using System;
using UnityEngine;
using VoxelPlay;

[UnityEngine.CreateAssetMenu(fileName = "Recipe", menuName = "Crafting recipe", order = 2)]
[Serializable]
public class CraftingRecipe : ScriptableObject
{

    public Category category;
    public string[] ingredientsID;
    // index of current id in ingredientsID or -1 if it is empty
    public int[] recipe;
    public int[] quantityIngridients;

    public string resultID;
    [NonSerialized]
    public ItemDefinition result;
    public int quantity = 1;
    [NonSerialized]
    ItemDefinition[] insideIngridients;
    [NonSerialized]
    int[] ingridientsQuantity;
    [NonSerialized]
    private int ratio = -1;

    public int size;
    public int level;
    public int cost;
    [NonSerialized]
    public bool isUnlocked;
    public string id;
    bool isDirty = false;

    private void ValidateSize()
    {
        size = -1;
    }

    /// <summary>
    /// Matches on the first ingredient id only; the book's single-item smelting search relies on
    /// this.
    /// </summary>
    public bool Compare(ItemDefinition item)
    {
        return ingredientsID[0] == item.id;
    }

    /// <summary>
    /// The grid must have size*size cells, empty cells must line up and each filled cell must hold
    /// the right item at least once. ratio ends as how many whole times the recipe fits.
    /// </summary>
    public bool Compare(InventoryItem[] grid)
    {
        if (grid.Length == this.size * this.size)
        {
            ratio = -1;
            for (int i = 0; i < this.size * this.size; i++)
            {
                if (this.recipe[i] == -1)
                {
                    if (!grid[i].IsEmpty())
                    {
                        return false;
                    }

                    continue;
                }

                if (!grid[i].ComrapeItem(ingredientsID[recipe[i]]))
                {
                    return false;
                }

                // this formula to find out how many times player want to craft the recipe
                int qRatio = grid[i].quantity / quantityIngridients[i];
                // The first filled cell sets ratio, and later cells may only lower it. Quotients 3
                // then 2 give 2, while 2 then 3 reject the grid.
                if (ratio < 0)
                {
                    ratio = qRatio;
                }
                else if (qRatio != ratio)
                {
                    if (qRatio < ratio)
                    {
                        ratio = qRatio;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // A cell holding less than its recipe quantity gives ratio 0: the grid does not make
            // the recipe even once.
            return ratio != 0;
        }

        return false;
    }


    public void SetResult()
    {
        if (result == null)
        {
            result = VoxelPlayEnvironment.instance.GetItemByID(resultID);
        }
    }

    /// <summary>
    /// ratio starts at -1 and is set only by Compare(InventoryItem[]), so this product follows the
    /// last grid comparison.
    /// </summary>
    public int GetQuantity()
    {
        return quantity * ratio;
    }

    public bool CompareIngridients(ItemDefinition item)
    {
        return (ingredientsID != null && ingredientsID.Length > 0 && ingredientsID[0] == item.id);
    }
    public bool CompareResult(ItemDefinition item)
    {
        return resultID == item.id;
    }

    /// <summary>
    /// A cost of 0 or less unlocks for free. Otherwise both the environment level and its
    /// levelPoints must reach the requirement, and cost is then taken from levelPoints. Failing the
    /// check leaves everything unchanged.
    /// </summary>
    public void UnlockRecipe()
    {
        if (!isUnlocked)
        {
            if (cost <= 0)
            {
                isUnlocked = true;
                return;
            }

            if (VoxelPlayEnvironment.instance.level >= level && VoxelPlayEnvironment.instance.levelPoints >= cost)
            {
                isDirty = true;
                isUnlocked = true;
                VoxelPlayEnvironment.instance.levelPoints -= cost;
            }
        }

    }

    public ItemDefinition GetItem(int index)
    {
        SetInsideIngridients();
        return insideIngridients[index];
    }

    public string GetID(int index)
    {
        return ingredientsID[index];
    }

    public ItemDefinition GetResult()
    {
        SetResult();
        return result;
    }
    public string GetResultName()
    {
        SetResult();
        return result.title;
    }

    public InventoryItem GetResultItem()
    {
        SetResult();
        // When ratio is not positive the base quantity is used; after a match with ratio 3 and
        // quantity 2 the item holds 6.
        return new InventoryItem(result, (ratio > 0) ? (quantity * ratio) : quantity);
    }

    public Sprite GetResultItemIcon()
    {
        SetResult();
        return result.icon;
    }

    private void SetInsideIngridients()
    {
        // The cache is rebuilt when it is missing or shorter than ingredientsID, so added ids are
        // picked up.
        if (insideIngridients == null || insideIngridients.Length < ingredientsID.Length)
        {
            insideIngridients = new ItemDefinition[ingredientsID.Length];
            for (int i = 0; i < ingredientsID.Length; i++)
            {
                insideIngridients[i] = VoxelPlayEnvironment.instance.GetItemByID(ingredientsID[i]);
            }
        }
    }

    /// <summary>
    /// Sums per-cell quantities by ingredient index: two cells of ingredient 0 needing 1 each give
    /// a total of 2. The totals are built once, on first call.
    /// </summary>
    private void SetIngridientsQuantity()
    {
        SetInsideIngridients();
        if (ingridientsQuantity == null)
        {
            ingridientsQuantity = new int[ingredientsID.Length];
            for (int i = 0; i < recipe.Length; i++)
            {
                if (recipe[i] >= 0)
                {
                    ingridientsQuantity[recipe[i]] += quantityIngridients[i];
                }
            }
        }
    }
    public int GetIngridientsLength()
    {
        return ingredientsID.Length;
    }
    public int[] GetIngridientsQuantity()
    {
        SetIngridientsQuantity();
        return ingridientsQuantity;
    }
    public int GetIngridientsQuantity(int index)
    {
        SetIngridientsQuantity();
        return ingridientsQuantity[index];
    }
}
