namespace VoxelPlay
{
    /// <summary>
    /// A stack of one item, passed by value between cells, recipes, views and save files. The
    /// default value, Null, holds nothing.
    /// </summary>
    public struct InventoryItem
    {
        public static readonly InventoryItem Null;

        public ItemDefinition item;
        public int quantity;
        public int durability;

        /// <summary>
        /// A durability of -1 is the one used for items that do not wear, as in Player.AddItem.
        /// </summary>
        public InventoryItem(ItemDefinition item, int quantity, int durability = -1)
        {
            this.item = item;
            this.quantity = quantity;
            this.durability = durability;
        }

        /// <summary>
        /// Same rule as InventoryCell.IsEmpty: no item, no quantity or a durability of 0.
        /// </summary>
        public bool IsEmpty()
        {
            return item == null || quantity <= 0 || durability == 0;
        }

        public bool ComrapeItem(string id)
        {
            return item != null && item.id == id;
        }
    }
}
