/*
 * A serializable drop entry holding an item, a voxel and minDrop/maxDrop counts.
 */
using System;
using VoxelPlay;

[Serializable]
public struct Loot
{ 
    public ItemDefinition item;
    public VoxelDefinition voxel;
    public int minDrop;
    public int maxDrop;
}
