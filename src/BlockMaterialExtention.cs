/*
 * Extension methods that rank block materials by their enum order and report which materials can
 * burn.
 */
using UnityEngine;

public static class BlockMaterialExtention
{
    /// <summary>
    /// Returns true when the materials are equal or when comparee comes before comparer in
    /// Enum.GetValues order, which is sorted by underlying value. Both indices start at the last
    /// slot. If comparee is found first, the method returns true at once. If comparer is found
    /// first, it returns false unless comparer is the last value. Example with values A, B, C: (C,
    /// A) is true as soon as A is reached, while (A, C) ends false.
    /// </summary>
    public static bool BetterOREqual(this BlockMaterial comparer, BlockMaterial comparee)
    {
        if (comparer == comparee) 
            return true;

        BlockMaterial[] blockMaterialArray = (BlockMaterial[])System.Enum.GetValues(typeof(BlockMaterial));

        int comparerIndex = blockMaterialArray.Length-1;
        int compareeIndex = comparerIndex;

        for (int i = 0; i < blockMaterialArray.Length; i++)
        {
            if (blockMaterialArray[i] == comparer)
            {
                comparerIndex = i;
                if(comparerIndex >= compareeIndex )
                    return true;
            }
            
            if (blockMaterialArray[i] == comparee)
            {
                compareeIndex = i;
                if(comparerIndex >= compareeIndex )
                    return true;
            }                
        }

        return false;
    }
    
    public static bool CanBurn(this BlockMaterial material)
    {
        switch (material)
	    {
		    case BlockMaterial.Wood:
            case BlockMaterial.Meat: 
                return true;
            default:
                return false;
	    }
    }
}
