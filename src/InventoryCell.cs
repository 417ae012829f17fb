/*
 * Holds one inventory slot's item, quantity and durability, and reports each change through
 * itemChanged with the slot's index. Add methods fill up to the item's maxQuantity and return what
 * didn't fit. Remove methods return what was missing and clear the slot when it runs short.
 * Putting a different item in replaces the old stack instead of merging with it. A cell can also
 * be compared against an item id string.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VoxelPlay;
using System;

[System.Serializable]
public class InventoryCell
{
    public ItemDefinition item;
    public int quantity;
    public int durability;

    int index;

    public Action<int> itemChanged;

    public InventoryCell(ItemDefinition item, int index, int quantity = 1)
    {
        this.item = item;
        this.quantity = quantity;
        this.durability = item.durability;
        this.index = index;
    }

    public InventoryCell(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// Returns the overflow: with maxQuantity 64 and quantity 60, adding 10 gives restOfArray 4,
    /// fills to 64 and returns 6. item must be set.
    /// </summary>
    public int AddItem(int quantity = 1)
    {
        int restOfArray = item.maxQuantity - this.quantity;

        if (restOfArray >= quantity)
        {
            this.quantity += quantity;
            itemChanged?.Invoke(index);
            return 0;
        }
        else
        {
            this.quantity = item.maxQuantity;
            itemChanged?.Invoke(index);
            return quantity - restOfArray;
        }
    }

    /// <summary>
    /// A missing or different item replaces the stack, starting from quantity 0. The default
    /// durability of -1 keeps IsEmpty from treating the cell as empty through its durability check.
    /// </summary>
    public int AddItem(ItemDefinition item, int quantity = 1, int durability = -1)
    {
        if (this.item == false || this.item != item)
        {
            this.item = item;
            this.durability = durability;
            this.quantity = 0;
        }

        return AddItem(quantity);
    }

    public int AddItem(InventoryItem item, int quantity = 1)
    {
        if (this.item == false || this.item != item.item)
        {
            this.item = item.item;
            this.durability = item.durability;
            this.quantity = 0;
        }

        return AddItem(quantity);
    }

    /// <summary>
    /// Returns the shortfall: with quantity 3, removing 5 clears the cell and returns 2. Removing
    /// exactly the held amount leaves quantity 0 and keeps the item, which Check then clears.
    /// </summary>
    public int RemoveItem(int quantity = 1)
    {
        if (this.quantity - quantity >= 0)
        {
            this.quantity -= quantity;
            itemChanged?.Invoke(index);
            return 0;
        }
        else
        {
            int rest = quantity - this.quantity;
            Clear();
            itemChanged?.Invoke(index);
            return rest;
        }
    }

    /// <summary>
    /// Removes by quantity alone; the passed item isn't compared.
    /// </summary>
    public int RemoveItem(InventoryItem item, int quantity = 1)
    {
        return RemoveItem(quantity);
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// Durability 0 counts as empty, which includes cells built with the index-only constructor.
    /// </summary>
    public bool IsEmpty()
    {
        return (item == null || quantity <= 0 || durability == 0);
    }

    public void Clear()
    {
        this.item = null;
        this.quantity = 0;
        this.durability = 0;
        itemChanged?.Invoke(index);
    }

    /// <summary>
    /// Durability resets from the definition only when the item changes, so the same item keeps its
    /// wear.
    /// </summary>
    public void ChangeItem(ItemDefinition item, int quantity)
    {
        if (this.item == false || this.item != item)
        {
            this.item = item;
            this.durability = item.durability;
        }

        this.quantity = quantity;
        itemChanged?.Invoke(index);
    }

    public void ChangeItem(ItemDefinition item, int durability, int quantity)
    {
        if (this.item == false || this.item != item)
        {
            this.item = item;
        }

        this.durability = durability;
        this.quantity = quantity;
        itemChanged?.Invoke(index);
    }

    public void ChangeItem(InventoryItem item)
    {
        ChangeItem(item.item, item.durability, item.quantity); 
    }

    public InventoryItem GetItem()
    {
        return new InventoryItem(item, quantity, durability);
    }

    public string GetName()
    {
        return (item != null ? item.title : string.Empty);
    }

    public void Check()
    {
        if (quantity == 0)
        {
            item = null;
        }
    }

    public bool CanBurn()
    {
        if(item && item.material.CanBurn())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A cell with no item matches no id, and != is the exact negation.
    /// </summary>
    public static bool operator ==(InventoryCell c1, string c2)
    {
        return (c1.item != null) && c1.item.id == c2;
    }

    public static bool operator !=(InventoryCell c1, string c2)
    {
        return (c1.item == null) || c1.item.id != c2;
    }
}
