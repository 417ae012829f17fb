/*
 * Keeps static registries, keyed by position, for doors, multi-piece placeholder voxels and a set
 * of dynamic item positions. It routes voxel interaction and destruction by voxel type to the
 * crafting, smelting and chest managers. Init must run first, because the collections are created
 * there. A two-piece door is stored as two Door entries, each pointing to the other through
 * secondPosition, so opening or destroying one reaches its partner. Interact, DestroyVoxel and
 * AddVoxel pass positions through Misc.RedoVoxelPosition before lookup, while RegisterDoor and
 * OpenDoor use positions as given.
 */
using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;
using System.IO;

public static class InteractablesManager
{
    /// <summary>
    /// Assigned from outside; Interact, OnDeath and DestroyVoxel expect these to be set.
    /// </summary>
    public static Crafting craftingManager;
    public static Smelting smeltingManager;
    public static ChestManager chestManager;

    /// <summary>
    /// Each piece of a door has its own entry under its own position.
    /// </summary>
    static Dictionary<Vector3, Door> doorManager;
    static Dictionary<Vector3, DynamicVoxel> placeholderItems;
    static HashSet<Vector3> dynamicItems;

    public static void Init()
    {
        doorManager = new Dictionary<Vector3, Door>();
        placeholderItems = new Dictionary<Vector3, DynamicVoxel>();
        dynamicItems = new HashSet<Vector3>();
    }


    public static void OpenCraftingWindow(int variable)
    {

    }

    public static void OpenSmeltingWindow()
    {
        
    }

    public static void OpenChest()
    {

    }

    public static void OpenDoor(Vector3 position)
    {
        // The opened piece plays its sound. Its partner also toggles, but plays its own sound only
        // when the opened piece's voxel index is 0.
        if (doorManager.ContainsKey(position))
        {
            doorManager[position].ToggleOpen(true);

            if (doorManager[position].hasSecondVoxel)
            {
                // A partner whose entry was removed or never registered is skipped.
                if (doorManager.ContainsKey(doorManager[position].secondPosition))
                {
                    doorManager[doorManager[position].secondPosition].ToggleOpen(doorManager[position].index == 0);
                }
            }
        }
    }

    /// <summary>
    /// An existing entry at position is reused and keeps its isOpen. The partner entry is always
    /// built new and overwrites any entry at its position.
    /// </summary>
    public static void RegisterDoor(Vector3 position, VoxelChunk chunk, int voxelIndex, Vector3 secondPosition, VoxelChunk secondChunk, int secondVoxelIndex)
    {
        Door door;

        if (doorManager.ContainsKey(position) == false)
        {
            door = new Door();
            door.firstPosition = position;

            doorManager.Add(position, door);
        }
        else
        {
            door = doorManager[position];
        }

        door.chunk = chunk;
        door.index = voxelIndex;
        door.Init(false);

        // voxelIndex is checked first because Init leaves door.door unset for a negative index.
        if (voxelIndex >= 0 && door.door.modelPieces.Length != 0)
        {
            Vector3 secondpos;

            // A zero second position means none was given, so it comes from the model direction:
            // position (4,10,7) with direction (0,1,0) gives (4,11,7).
            if (secondPosition != Vector3.zero)
            {
                secondpos = secondPosition;
            }
            else
            {
                secondpos = position + door.door.modelDirection;
            }

            door.secondPosition = secondpos;
            door.hasSecondVoxel = true;

            Door door2 = new Door();
            door2.firstPosition = secondpos;
            door2.chunk = secondChunk;
            door2.index = secondVoxelIndex;
            door2.Init(true);
            door2.secondPosition = position;

            if (doorManager.ContainsKey(secondpos))
            {
                doorManager[secondpos] = door2;
            }
            else
            {
                doorManager.Add(secondpos, door2);
            }
        }
    }

    /// <summary>
    /// Voxel types other than these four are ignored. The crafting table gets only the variable,
    /// not the position.
    /// </summary>
    public static void Interact(VoxelType type, Vector3 position, int variable)
    {
        Vector3 voxelPosition = Misc.RedoVoxelPosition(position);

        switch (type)
        {
            case VoxelType.CraftingTable:
                craftingManager.OpenCraftingWindow(variable);
                break;

            case VoxelType.Furnace:
                smeltingManager.OpenWindow(voxelPosition);
                break;

            case VoxelType.Chest:
                chestManager.OpenChest(voxelPosition, variable);
                break;

            case VoxelType.Door:
                OpenDoor(voxelPosition);
                break;
        }
    }

    public static void OnDeath()
    {
        craftingManager.OpenWindow(-1);
        smeltingManager.CloseWindow();
    }

    public static void DestroyVoxel(VoxelType type, Vector3 position)
    {
        Vector3 pos = Misc.RedoVoxelPosition(position);

        switch (type)
        {
            case VoxelType.Furnace:
                smeltingManager.DestroyFurnace(pos);
                break;

            case VoxelType.Chest:
                chestManager.DestroyChest(pos);
                break;

            case VoxelType.Door:
                if (doorManager.ContainsKey(pos))
                {
                    // For a door with a partner position and a chunk, the partner's entry is
                    // removed too. That is its secondPosition, or its firstPosition when
                    // secondPosition equals the destroyed position.
                    if(doorManager[pos].secondPosition != Vector3.zero)
                        if (doorManager[pos].chunk != null)
                        {
                            doorManager.Remove(doorManager[pos].secondPosition != pos ? doorManager[pos].secondPosition : doorManager[pos].firstPosition);
                        }

                    doorManager.Remove(pos);
                }
                break;

        }
    }

    /// <summary>
    /// The first item registered at a position stays, and later ones are ignored. Unlike the chunk
    /// overload, this one adds no dynamic item.
    /// </summary>
    public static void AddVoxel(Vector3 position, DynamicVoxel item)
    {
        Vector3 voxelPosition = Misc.RedoVoxelPosition(position);

        if (!placeholderItems.ContainsKey(voxelPosition))
        {
            placeholderItems.Add(voxelPosition, item);
        }
    }

    public static void AddVoxel(Vector3 position, VoxelChunk chunk, int index, Vector3 secondposition)
    {
        Vector3 voxelPosition = Misc.RedoVoxelPosition(position);

        if (!placeholderItems.ContainsKey(voxelPosition))
        {
            // A multi-piece voxel with no given second position gets one from its model direction.
            // Otherwise the given position is stored, zero included.
            if (chunk && chunk.voxels[index].type.modelPieces.Length != 0 && secondposition == Vector3.zero)
            {
                Vector3 secondpiece = voxelPosition + chunk.voxels[index].type.modelDirection;

                placeholderItems.Add(voxelPosition, new DynamicVoxel(chunk, index, secondpiece));
            }
            else
            {
                placeholderItems.Add(voxelPosition, new DynamicVoxel(chunk, index, secondposition));
            }

            AddDynamicItem(voxelPosition);
        }
    }

    /// <summary>
    /// Destroys the voxel and its second piece, if it has one, and drops both from the placeholder
    /// and dynamic item registries. The second piece needs its own entry, since that entry supplies
    /// its chunk and index.
    /// </summary>
    public static void DestroyVoxel(Vector3 position)
    {
        Vector3 voxelPosition = Misc.RedoVoxelPosition(position);

        if (placeholderItems.ContainsKey(voxelPosition))
        {
            if (placeholderItems[voxelPosition] != null)
            {
                VoxelPlayEnvironment.instance.VoxelDestroy(placeholderItems[voxelPosition].chunk, placeholderItems[voxelPosition].voxelIndex);
            }

            if (placeholderItems[voxelPosition].secondPiece != Vector3.zero)
            {
                VoxelPlayEnvironment.instance.VoxelDestroy(placeholderItems[placeholderItems[voxelPosition].secondPiece].chunk, placeholderItems[placeholderItems[voxelPosition].secondPiece].voxelIndex);

                // The first entry is still read here for secondPiece, so it is removed last.
                placeholderItems.Remove(placeholderItems[voxelPosition].secondPiece);
                RemoveDynamicItem(placeholderItems[voxelPosition].secondPiece);
            }

            RemoveDynamicItem(voxelPosition);
            placeholderItems.Remove(voxelPosition);
        }
    }

    public static void AddDynamicItem(Vector3 position)
    {
        dynamicItems.Add(position);
    }

    public static void RemoveDynamicItem(Vector3 position)
    {
        dynamicItems.Remove(position);
    }

    /// <summary>
    /// Returns true when no dynamic item is registered at the position.
    /// </summary>
    public static bool CheckDynamicItem(Vector3 position)
    {
        return !dynamicItems.Contains(position);
    }

    /// <summary>
    /// Format is an int count followed by two Vector3 per entry. With no doors the file of an
    /// earlier save is deleted.
    /// </summary>
    public static void SaveDoors(string path)
    {
        if (doorManager.Count > 0)
        {
            using (BinaryWriter bw = new BinaryWriter(File.Open(path + "Door", FileMode.Create)))
            {
                bw.Write(doorManager.Count);

                // Partners have separate entries, so a two-piece door writes two records with the
                // positions swapped.
                foreach (var door in doorManager)
                {
                    SaveSystem.EncodeVector3Binary(bw, door.Value.firstPosition);
                    SaveSystem.EncodeVector3Binary(bw, door.Value.secondPosition);
                }
            }
        }
        else
        {
            File.Delete(path + "Door");
        }
    }

    /// <summary>
    /// Entries come back with their positions, and the chunk and voxel are found again from the
    /// position. Add throws on a duplicate key.
    /// </summary>
    public static void LoadDoors(string path)
    {
        string file = path + "Door";

        if (File.Exists(file))
        {
            using (BinaryReader br = new BinaryReader(File.Open(file, FileMode.Open)))
            {
                int count = br.ReadInt32();

                for (int j = 0; j < count; j++)
                {
                    Door door = new Door();
                    door.firstPosition = SaveSystem.DecodeVector3Binary(br);
                    door.secondPosition = SaveSystem.DecodeVector3Binary(br);
                    // Init(true) marks every loaded door as two-piece, so OpenDoor looks up its
                    // partner. Loaded entries are added to whatever is already registered.
                    VoxelPlayEnvironment.instance.GetVoxelIndex(door.firstPosition, out door.chunk, out door.index);
                    door.Init(true);

                    doorManager.Add(door.firstPosition, door);
                }
            }
        }
    }

    public static void SetDoor(Vector3 position)
    {
    }
}

/// <summary>
/// One voxel of a door: its chunk and index, rotations copied from its voxel definition, its open
/// state and its partner's position.
/// </summary>
public class Door
{
    public VoxelDefinition door;
    public VoxelChunk chunk;
    public int index;
    public Vector3 firstPosition;
    public Vector3 openRotation;
    public Vector3 closeRotation;
    public bool hasSecondVoxel;
    public Vector3 secondPosition;

    public bool isOpen;

    /// <summary>
    /// Only a non-negative index loads the voxel definition and its rotations; otherwise they stay
    /// unset.
    /// </summary>
    public void Init(bool hasSecondVoxel)
    {
        this.hasSecondVoxel = hasSecondVoxel;

        if (index >= 0)
        {
            door = chunk.voxels[index].type;
            openRotation = door.interactableOpenRotation;
            closeRotation = door.interactableCloseRotation;
        }
    }

    /// <summary>
    /// isOpen flips even for a negative index, but only a valid voxel is rotated and plays a sound.
    /// </summary>
    public void ToggleOpen(bool playSound)
    {
        isOpen = !isOpen;

        if (index >= 0)
        {
            VoxelPlayEnvironment.instance.VoxelRotate(chunk, index, isOpen ? openRotation : closeRotation);

            if (playSound) AudioSource.PlayClipAtPoint(isOpen ? door.openSound : door.closeSound, firstPosition);
        }
    }
}

/// <summary>
/// A placeholder entry holding one voxel's chunk and index and the position of its second piece,
/// which is zero when there is none.
/// </summary>
public class DynamicVoxel
{
    public VoxelChunk chunk;
    public int voxelIndex;
    public Vector3 secondPiece;

    public DynamicVoxel(VoxelChunk voxelChunk, int index, Vector3 secondPosition)
    {
        chunk = voxelChunk;
        voxelIndex = index;
        secondPiece = secondPosition;
    }
}
