/// <summary>
/// Voxel kinds: plain Voxel plus CraftingTable, Furnace, Chest, Door and Bed.
/// </summary>
public enum VoxelType { Voxel, CraftingTable, Furnace, Chest, Door, Bed}
