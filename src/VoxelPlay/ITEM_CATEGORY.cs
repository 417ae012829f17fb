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
        Utility,
        Ornament,
        FoodMade,
        /// <summary>
        /// The placeable blocks: the hand shows a Block's faces (VoxelBlock, Player.SelectTool) and
        /// PlaceItem places a Voxel, so they name one category.
        /// </summary>
        Block = Voxel
    }

}
