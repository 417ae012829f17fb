/*
 * Holds the held tool type, its material and the item in hand.
 */
using UnityEngine;
using VoxelPlay;

public class Inventory : MonoBehaviour {

    [System.NonSerialized] public ToolType holdingTool;
    [System.NonSerialized] public BlockMaterial toolMaterial;
    public VoxelBlock itemInHand;

}
