/// <summary>
/// Names eleven tool types, from Hand (0) through Torch (10).
/// </summary>
public enum ToolType { Hand, Axe, Pickaxe, Shovel, Hoe, Sword, Shears, Bucket, Food, Block, Torch }
