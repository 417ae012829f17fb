namespace VoxelPlay {

    /// <summary>
    /// Categories of items
    /// </summary>
    public enum ITEM_CATEGORY {
        /// <summary>
        /// Voxel is 0, the value an unassigned ITEM_CATEGORY field holds.
        /// </summary>
        Voxel,
        Torch,
        NonPlaceableItem,
        Tool,
        Block,
        Utility,
        Ornament,
        FoodMade
    }

}
