/*
 * Holds one furnace's input, fuel and output slots plus its smelting progress. StartSmelt sets
 * smeltingRunning when a recipe, input and fuel are present and the recipe's result resolves.
 * ProcessSmelting is then called repeatedly: it burns fuel by elapsed time and turns one input
 * into one result each time progress reaches 1. Save writes the slots and, while running, the
 * timers.
 */
using System.IO;
using UnityEngine;
using VoxelPlay;

public class Furnace
{
    //Furnace content
    public Vector3 position;

    public ItemDefinition smeltingItem;
    public int smeltingItemQuantity;

    public ItemDefinition fuel;
    public float fuelLeft;
    /// <summary>
    /// Set to the full burn time each time a fuel unit is taken.
    /// </summary>
    public float fuelDurabity;
    public int fuelQuantity;

    public ItemDefinition resultSlot;
    public int resultQuantity;

    public float timeTillSmelt;
    public bool smeltingRunning;

    public CraftingRecipe recipe;

    public Furnace(Vector3 position)
    {
        this.position = position;
    }

    public bool StartSmelt()
    {
        if (!smeltingRunning)
        {
            if(recipe != null && smeltingItem != null && smeltingItemQuantity > 0)
            {
                if (fuel != null && fuelQuantity > 0)
                {
                    recipe.SetResult();
                    if(recipe.result != null)
                    {
                        smeltingRunning = true;
                    }
                }
            }
        }

        return smeltingRunning;
    }

    /// <summary>
    /// timeBetweensChecks is subtracted from fuelLeft, and timeToSmelt is added to progress, which
    /// completes at 1. With timeToSmelt 0.25, one item smelts on the fourth call that can smelt.
    /// </summary>
    public bool ProcessSmelting(float timeBetweensChecks, float timeToSmelt)
    {
        if (!smeltingRunning)
        {
            return false;
        }
        bool canSmelt = false;
        if(recipe != null)
        {
            // Smelting can continue only if the output slot is empty or already holds this
            // recipe's result, input remains, and the output is below the result's max stack.
            canSmelt = (resultSlot == recipe.result || resultSlot == null || resultQuantity == 0) && smeltingItemQuantity > 0 && resultQuantity < recipe.result.maxQuantity;
        }
        bool refueled = true;

        fuelLeft -= timeBetweensChecks;
        if (fuelLeft <= 0)
        {
            // A new fuel unit is taken only when the old one has burnt out and smelting can
            // continue, so no fuel is consumed while the furnace is blocked.
            if (canSmelt && fuelQuantity > 0)
            {
                fuelLeft = fuel.fireDurability;
                fuelDurabity = fuelLeft;
                fuelQuantity--;

                if(fuelQuantity <= 0)
                {
                    fuelQuantity = 0;
                    fuel = null;
                }
            }
            else
            {
                refueled = false;
            }
        }

        if (refueled && canSmelt)
        {
            timeTillSmelt += timeToSmelt;
            if (timeTillSmelt >= 1)
            {
                smeltingItemQuantity--;
                resultQuantity++;
                resultSlot = recipe.result;
                timeTillSmelt = 0;
                if (smeltingItemQuantity <= 0)
                {
                    smeltingItemQuantity = 0;
                    smeltingItem = null;
                    // Clearing recipe when the input runs out makes canSmelt false from the next
                    // call on.
                    recipe = null;
                }
            }
        }
        else
        {
            timeTillSmelt = 0;
        }

        // The furnace keeps running while either fuel is burning or smelting is possible. Once
        // both are false, StartSmelt must be called again.
        smeltingRunning = refueled || canSmelt;

        return smeltingRunning;
    }



    /// <summary>
    /// The isEmpty checks also normalize state, zeroing the count or nulling the item so that an
    /// emptied slot has both cleared.
    /// </summary>
    public bool isEmptyItem()
    {
        if(smeltingItem == null)
        {
            smeltingItemQuantity = 0;
            return true;
        }

        if(smeltingItemQuantity<=0)
        {
            smeltingItemQuantity = 0;
            smeltingItem = null; 
            return true;
        }

        return false;
    }

    public bool isEmptyFuel()
    {
        if(fuel == null)
        {
            fuelQuantity = 0;
            return true;
        }

        if (fuelQuantity <= 0)
        {
            fuelQuantity = 0;
            fuel = null;
            return true;
        }

        return false;
    }

    public bool isEmptyResult()
    {
        if(resultSlot == null)
        {
            resultQuantity = 0;
            return true;
        }

        if(resultQuantity <= 0)
        {
            resultQuantity = 0;
            resultSlot = null;
            return true;
        }

        return false;
    }


    public void SetFuel(InventoryItem item)
    {
        fuel = item.item;
        fuelQuantity = item.quantity;
    }

    public void SetItem(InventoryItem item)
    {
        smeltingItem = item.item;
        smeltingItemQuantity = item.quantity;
    }

    public void SetResult(InventoryItem item)
    {
        resultSlot = item.item;
        resultQuantity = item.quantity;
    }

    public void Save(BinaryWriter bw)
    {
        SaveSystem.EncodeVector3Binary(bw, position);

        // Each slot is written as a presence flag followed by the item when present; the timers
        // follow only while smeltingRunning is true.
        bw.Write(!isEmptyFuel());
        if(!isEmptyFuel())
        {
            SaveSystem.SaveItem(bw, fuel, fuel.durability, fuelQuantity);
        }

        bw.Write(!isEmptyItem());
        if(!isEmptyItem())
        {
            SaveSystem.SaveItem(bw, this.smeltingItem, this.smeltingItem.durability, smeltingItemQuantity);
        }

        bw.Write(!isEmptyResult());
        if (!isEmptyResult())
        {
            SaveSystem.SaveItem(bw, resultSlot, resultSlot.durability, resultQuantity);
        }

        bw.Write(smeltingRunning);
        if (smeltingRunning)
        {
            bw.Write(timeTillSmelt);
            bw.Write(fuelLeft);
            bw.Write(fuelDurabity);
        }
    }
}
