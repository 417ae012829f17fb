/*
 * Holds a mob's drop entries. DropLoot resolves each entry's item, rolls a count and spawns that
 * many recoverable items at a position.
 */
using UnityEngine;
using VoxelPlay;

[CreateAssetMenu(menuName = "Loot Table")]
public class LootTable : ScriptableObject
{
    public Loot[] loot;

    public void GetLoot()
    {
        for(int i = 0; i < loot.Length; i++)
        {
            if(loot[i].item != null)
            {
                int count = Random.Range(loot[i].minDrop, loot[i].maxDrop + 1);
            }
        }
    }

    public void DropLoot(Vector3 position)
    {
        for (int i = 0; i < loot.Length; i++)
        {
            // An entry given only as a voxel gets its item looked up by id, which is then cached
            // on the asset for later drops.
            if (loot[i].item == null)
            {
                if (loot[i].voxel != null)
                {
                    loot[i].item = VoxelPlayEnvironment.instance.GetItemByID(loot[i].voxel.id);
                }
            }
            if (loot[i].item != null)
            {
                // maxDrop is made inclusive, so minDrop 0 and maxDrop 2 roll 0, 1 or 2, and a roll
                // of 0 drops nothing.
                int count = Random.Range(loot[i].minDrop, loot[i].maxDrop + 1);

                if (count > 0)
                    VoxelPlayEnvironment.instance.CreateRecoverableVoxel(position, loot[i].item, Color.white, quantity: count);
            }
        }
    }
}
