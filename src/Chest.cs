/*
 * Holds one chest's slots and its world position. Every slot operation indexes chestInventory
 * directly and hands off to the InventoryCell at that index. Save writes position, size, then the
 * cells through SaveSystem, in the order ChestManager.Load reads them back.
 */
using System.IO;
using UnityEngine;
using VoxelPlay;

public class Chest
{
    public InventoryCell[] chestInventory;
    public Vector3 position;
    public int size = 10;

    /// <summary>
    /// Only the array is allocated here, so its cells are null until assigned; the sized
    /// constructors fill each slot with a new InventoryCell.
    /// </summary>
    public Chest()
    {
        chestInventory = new InventoryCell[size];
    }

    public Chest(int size)
    {
        this.size = size;
        chestInventory = new InventoryCell[this.size];
        for (int i = 0; i < size; i++)
        {
            chestInventory[i] = new InventoryCell(i);
        }
    }

    public Chest(int size, Vector3 position)
    {
        this.size = size;
        this.position = position;
        chestInventory = new InventoryCell[this.size];
        for (int i = 0; i < size; i++)
        {
            chestInventory[i] = new InventoryCell(i);
        }
    }

    public void ChangeItem(int index, InventoryItem item)
    {
        chestInventory[index].ChangeItem(item.item, item.durability, item.quantity);
    }

    public void ChangeItem(int index, ItemDefinition item, int quantity = 1)
    {
        chestInventory[index].ChangeItem(item, quantity);
    }

    public void ChangeItem(int index, ItemDefinition item, int durability, int quantity)
    {
        chestInventory[index].ChangeItem(item, durability, quantity);
    }

    public InventoryItem GetItem(int index)
    {
        return chestInventory[index].GetItem();
    }

    /// <summary>
    /// Returns the quantity that did not fit. Items are added only when the slot already holds the
    /// same item below its maxQuantity; an empty slot or one holding another item takes nothing.
    /// For example, adding 5 to a slot of another item returns 5.
    /// </summary>
    public int AddItem(ItemDefinition item, int index, int quantity = 1)
    {
        int countToRemove = quantity;
        if (chestInventory[index].item == item && chestInventory[index].quantity < item.maxQuantity)
        {
            countToRemove = chestInventory[index].AddItem(item, countToRemove);
            if (countToRemove == 0)
            {
                return 0;
            }
        }
        return countToRemove;
    }

    public void Clear(int index)
    {
        chestInventory[index].Clear();
    }

    public void SetQuantity(int index, int quantity = 0)
    {
        chestInventory[index].quantity = quantity;
    }

    /// <summary>
    /// Field order must match ChestManager.Load: position, size, then the inventory block.
    /// </summary>
    public void Save(BinaryWriter bw)
    {
        SaveSystem.EncodeVector3Binary(bw, position);
        bw.Write(size);
        SaveSystem.SaveInventory(bw, chestInventory);
    }
}
