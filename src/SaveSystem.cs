using System.IO;
using UnityEngine;
using VoxelPlay;

/// <summary>
/// Binary pieces shared by the save files. An item is stored by its id, quantity and durability
/// and read back through VoxelPlayEnvironment.GetItemByID.
/// </summary>
public static class SaveSystem
{
    public static void EncodeVector3Binary(BinaryWriter bw, Vector3 v)
    {
        bw.Write(v.x);
        bw.Write(v.y);
        bw.Write(v.z);
    }

    public static Vector3 DecodeVector3Binary(BinaryReader br)
    {
        return new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
    }

    public static void SaveItem(BinaryWriter bw, ItemDefinition item, int durability, int quantity)
    {
        bw.Write(item.id);
        bw.Write(quantity);
        bw.Write(durability);
    }

    /// <summary>
    /// An id no longer known gives an item of null, which the cells treat as empty.
    /// </summary>
    public static InventoryItem LoadItem(BinaryReader br)
    {
        return new InventoryItem(VoxelPlayEnvironment.instance.GetItemByID(br.ReadString()), br.ReadInt32(), br.ReadInt32());
    }

    /// <summary>
    /// The count of non-empty cells, then the index and item of each, as Player.LoadInventory and
    /// ChestManager.Load read them.
    /// </summary>
    public static void SaveInventory(BinaryWriter bw, InventoryCell[] inventory)
    {
        int count = 0;
        for (int i = 0; i < inventory.Length; i++)
        {
            if (!inventory[i].IsEmpty())
            {
                count++;
            }
        }

        bw.Write(count);
        for (int i = 0; i < inventory.Length; i++)
        {
            if (!inventory[i].IsEmpty())
            {
                bw.Write(i);
                SaveItem(bw, inventory[i].item, inventory[i].durability, inventory[i].quantity);
            }
        }
    }
}
