using UnityEngine;

namespace VoxelPlay {

    # region Events declarations

    /// <summary>
    /// A generic event for a voxel
    /// </summary>
    public delegate void VoxelEvent(VoxelChunk chunk, int voxelIndex);

    /// <summary>
    /// An event when the player hits a voxel
    /// </summary>
    public delegate void VoxelHitEvent(VoxelChunk chunk, int voxelIndex, ref int damage);
    
    /// <summary>
    /// An event received when the player drops an item
    /// </summary>
    public delegate void VoxelDropItemEvent(VoxelChunk chunk, int voxelIndex, out bool canBeCollected);

    /// <summary>
    /// A voxel click event
    /// </summary>
    public delegate void VoxelClickEvent(VoxelChunk chunk, int voxelIndex, int buttonIndex);

    /// <summary>
    /// Voxel Chunk event received when a new chunk was created
    /// </summary>
    public delegate void VoxelChunkEvent (VoxelChunk chunk);

    /// <summary>
    /// Voxel Chunk event received before a chunk creation
    /// </summary>
    public delegate void VoxelChunkBeforeCreationEvent(Vector3 chunkCenter, out bool overrideDefaultContents, Voxel[] voxels, out bool isAboveSurface);
    
    /// <summary>
    /// A Voxel Play event
    /// </summary>
    public delegate void VoxelPlayEvent();
    
    /// <summary>
    /// A held torch emits light event
    /// </summary>
    public delegate void VoxelTorchEvent(VoxelChunk chunk, LightSource lightSource);

    /// <summary>
    /// A console event
    /// </summary>
    public delegate void OnConsoleEvent (string text);

    /// <summary>
    /// A repaint action
    /// </summary>
    public delegate void RepaintAction();

    /// <summary>
    /// A signed distance function evaluated at a world position
    /// </summary>
    public delegate float SDF(Vector3 worldPosition);
    # endregion
}
