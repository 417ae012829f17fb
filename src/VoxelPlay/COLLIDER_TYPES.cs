namespace VoxelPlay {

    /// <summary>
    /// Colliders management options
    /// </summary>
    public enum COLLIDER_TYPES {
        /// <summary>
        /// OnlyVoxels is 0, the value an unassigned COLLIDER_TYPES field holds.
        /// </summary>
        OnlyVoxels,
        AnyCollider
    }

}
