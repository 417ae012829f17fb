/*
 * Keeps every chest in the world keyed by its position and tracks the open one in currentChest.
 * OpenChest finds or creates a chest and raises OpenChestInventory. The index methods act only on
 * currentChest, ignore out-of-range indices and report each change through InventoryChanged.
 * DestroyChest drops a chest and spills its contents as recoverable voxels. Save and Load write
 * and rebuild the whole dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using VoxelPlay;

public class ChestManager : MonoBehaviour
{
    /// <summary>
    /// Keys are Vector3 compared exactly, so a chest is found again only at the same position it
    /// was created with.
    /// </summary>
    public Dictionary<Vector3, Chest> chests;
    public Chest currentChest;
    /// <summary>
    /// Chest slots are numbered in the UI from this offset on, so UI index 24 is chest slot 0. The
    /// methods here take the slot index.
    /// </summary>
    public int offset = 24;

    VoxelPlayEnvironment env;

    public Action<InventoryItem, int> InventoryChanged;
    public Action<Chest> OpenChestInventory;

    private void Awake()
    {
        env = VoxelPlayEnvironment.instance;
        // Registered in Awake so the reference is set before other components run Start.
        InteractablesManager.chestManager = this;
        Init();
    }

    public void Init()
    {
        chests = new Dictionary<Vector3, Chest>();
    }

    /// <summary>
    /// An existing chest keeps its stored size; the size argument is used only when a new chest is
    /// created.
    /// </summary>
    public void OpenChest(Vector3 position, int size)
    {
        if (chests.ContainsKey(position))
        {
            chests.TryGetValue(position, out currentChest);
        }
        else
        {
            currentChest = new Chest(size, position);
            chests.Add(position, currentChest);
        }
        OpenChestInventory?.Invoke(currentChest);
    }

    public string GetName(int index)
    {
        if (currentChest != null && !currentChest.chestInventory[index].IsEmpty())
        {
            return currentChest.chestInventory[index].GetName();
        }

        return string.Empty;
    }

    public ItemDefinition GetItem(int index)
    {
        return currentChest?.chestInventory[index].item;
    }

    public int GetItemDurability(int index)
    {
        if (currentChest != null)
        {
            return currentChest.chestInventory[index].durability;
        }
        return 0;
    }

    public int GetItemQuantity(int index)
    {
        if (currentChest != null)
        {
            return currentChest.chestInventory[index].quantity;
        }

        return 0;
    }

    public void ChangeItem(int index, ItemDefinition item, int quantity = 1)
    {
        if (currentChest != null)
        {
            if (index >= 0 && index < currentChest.size)
            {
                currentChest.ChangeItem(index, item, quantity);
                InventoryChanged?.Invoke(currentChest.GetItem(index), index);
            }
        }
    }

    public void ChangeItem(int index, ItemDefinition item, int durability, int quantity)
    {
        if (currentChest != null)
        {
            if (index >= 0 && index < currentChest.size)
            {
                currentChest.ChangeItem(index, item, durability, quantity);
                InventoryChanged?.Invoke(currentChest.GetItem(index), index);
            }
        }
    }

    /// <summary>
    /// Returns the leftover count. With no open chest or an out-of-range index nothing is added and
    /// the whole quantity comes back, so callers can treat the result as what still needs a place.
    /// </summary>
    public int AddItem(ItemDefinition item, int index, int quantity = 1)
    {
        if (currentChest != null)
        {
            if (index >= 0 && index < currentChest.size)
            {
                int result = currentChest.AddItem(item, index, quantity);
                InventoryChanged?.Invoke(currentChest.GetItem(index), index);
                return result;
            }
        }

        return quantity;
    }

    public void Clear(int index)
    {
        if (currentChest != null)
        {
            if (index >= 0 && index < currentChest.size)
            {
                currentChest.Clear(index);
                // A cleared slot is reported as InventoryItem.Null rather than read back from the
                // cell.
                InventoryChanged?.Invoke(InventoryItem.Null, index);
            }
        }
    }

    public void SetQuantity(int index, int quantity = 0)
    {
        if (currentChest != null)
        {
            if (index >= 0 && index < currentChest.size)
            {
                currentChest.SetQuantity(index, quantity);
                InventoryChanged?.Invoke(currentChest.GetItem(index), index);
            }
        }
    }

    /// <summary>
    /// The chest is removed from the dictionary before spilling. Each non-empty slot becomes one
    /// recoverable voxel at the chest position, carrying that slot's item and quantity.
    /// </summary>
    public void DestroyChest(Vector3 position)
    {
        if (chests.ContainsKey(position))
        {
            chests.TryGetValue(position, out Chest newChest);
            if (newChest != null)
            {
                chests.Remove(position); // remove the chest from the list
                // Create items to remain from the chest in the end of its existence
                for (int i = 0; i < newChest.size; i++)
                {
                    if (!newChest.chestInventory[i].IsEmpty())
                    {
                        env.CreateRecoverableVoxel(position, newChest.chestInventory[i].item, Color.white, quantity: newChest.chestInventory[i].quantity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the entry count, then for each entry a flag followed by the chest's data when the
    /// value is not null.
    /// </summary>
    public void Save(BinaryWriter bw)
    {
        bw.Write(chests.Count);

        foreach (var chest in chests)
        {
            if (chest.Value != null)
            {
                bw.Write(true);
                chest.Value.Save(bw);
            }
            else
            {
                bw.Write(false);
            }
        }
    }

    /// <summary>
    /// Entries are added to the current dictionary with Add, which throws if a position is already
    /// present. For each flagged entry it reads position, size and a count of stored slots; each
    /// slot is a slot index followed by an item from SaveSystem.LoadItem.
    /// </summary>
    public void Load(BinaryReader br)
    {
        int number = br.ReadInt32();

        for (int i = 0; i < number; i++)
        {

            if (br.ReadBoolean())
            {
                Vector3 chestPos = SaveSystem.DecodeVector3Binary(br);
                Chest loadedChest = new Chest(br.ReadInt32(), chestPos);

                chests.Add(chestPos, loadedChest);
                int amount = br.ReadInt32();
                for (int j = 0; j < amount; j++)
                {
                    int itemInd = br.ReadInt32();
                    loadedChest.ChangeItem(itemInd, SaveSystem.LoadItem(br));
                }
            }
        }
    }
}
