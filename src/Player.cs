/*
 * Holds the player's game state and rules: health with damage, healing and death; an inventory of
 * cells split into a hotbar and a main area; the tool stats that come from the selected hotbar
 * item; and experience and levels kept on the VoxelPlayEnvironment instance. Init must run before
 * anything else, because it creates the per-id item count dictionary and subscribes UpdateItems to
 * every cell's change event. The add, remove, drop and load methods also update itemsCount so that
 * crafting checks match the cells. Selection changes flow through UpdateSelectedItem into
 * SelectTool, which sets the values GetDamage reads. Save and Load write and read binary files
 * whose names are the given path plus a suffix.
 */
using System.Collections.Generic;
using VoxelPlay;
using UnityEngine;
using System;
using System.IO;
using Random = UnityEngine.Random;

/// <summary>
/// Serializable so its public and SerializeField fields can be set in the editor. Other systems
/// observe it through the Action events rather than by polling.
/// </summary>
[Serializable]
public class Player : IInventory, IExperience, IDamageable
{
    public int defaultHealth = 20;
    private int health;
    /// <summary>
    /// Raised with the new health value after each change made by Init, Damage, Heal,
    /// RestoreHealth, the respawn methods and LoadExp.
    /// </summary>
    public System.Action<int> ChangeHealth;
    
    public float moveSpeed = 5;
    public float swimSpeed = 5;
    public float rotationSpeed = 5;
    [Range(1, 10)] public int reachRadius = 2;

    public int defaultDamage = 1;
    public float defaultDamageSpeed = 1;

    [Range(1, 50)] public int maxInventoryNum = 18;
    [Range(1, 10)] public int quickAccessNum = 5;

    public InventoryCell[] inventory;
    bool hasQuickAccessEmpty = true;
    bool hasInventoryEmpty = true;
    /// <summary>
    /// -1 means no hotbar slot is selected, and the hand then uses default stats. Otherwise it is a
    /// cell index in 0..quickAccessNum-1.
    /// </summary>
    public int quickAccessSelectedIndex = -1;
    public System.Action<InventoryItem, int> InventoryChanged;
    public System.Action<InventoryItem, int> QuickInventoryChanged;
    public System.Action<int, bool> InventoryItemSelected;
    public System.Action<ItemDefinition> InventoryItemSelectedInHand;
    public System.Action<ToolType> ToolInHandChanged;

    int level = 1;
    /// <summary>
    /// Indexed by the current level. Entry level+1 is the experience needed to reach the next
    /// level, so at level 1 the target is 500. Experience restarts at 0 after each level up.
    /// </summary>
    public int[] levelList = new int[] { 0, 0, 500, 1500, 3010, 5040, 7601, 10703, 14357, 18574, 23366, 28743, 34718, 41302, 48508, 56348 };
    /// <summary>
    /// Level points granted on reaching the level used as index. Levels past the end reuse the last
    /// entry.
    /// </summary>
    [SerializeField] int[] levelPointsList = new int[] { 0, 0, 2, 2, 2, 3, 3, 4, 5, 6};
    /// <summary>
    /// Indexed by an ActionExperience value cast to int, so its length must cover every enum value
    /// passed to AddExperience.
    /// </summary>
    [SerializeField] int[] actionExperience = new int[] { 5, 5, 10 };

    /// <summary>
    /// toolMaterial, blockDamage, damage and damageSpeed are all overwritten by SelectTool whenever
    /// the selection changes.
    /// </summary>
    [NonSerialized] public BlockMaterial toolMaterial = BlockMaterial.None;
    float blockDamage = 1;
    int damage = 1;
    [NonSerialized] public float damageSpeed = 1;

    public AudioClip[] waterFootstepSounds;
    
    public System.Action<int, int> ExperienceChange;
    public System.Action InventoryUpdate;

    int experience;
    /// <summary>
    /// Total quantity per item id across inventory cells only. Chest contents are not counted.
    /// Entries are created on first use and are never removed, so a count can sit at zero.
    /// </summary>
    Dictionary<string, int> itemsCount;

    /// <summary>
    /// Not serialized; it is kept through SaveExp/LoadExp and used by RespawnAtSpawnPoint.
    /// </summary>
    [NonSerialized] public Vector3 spawnPoint;

    [NonSerialized] public ToolType holdingTool;
    public VoxelBlock itemInHand;
    public ChestManager chestManager;

    public AudioClip deathSound;
    public AudioClip[] hitSounds;
    public AudioSource audioSource;

    public int GetHealth()
    {
        return health;
    }

    /// <summary>
    /// Must be called before any inventory method, since itemsCount is null until here. itemInHand
    /// must be assigned, or the subscription throws.
    /// </summary>
    public void Init()
    {
        health = defaultHealth;
        ChangeHealth?.Invoke(health);
        damage = defaultDamage;
        damageSpeed = defaultDamageSpeed;
        VoxelPlayEnvironment.instance.playerLevel = this;
        InventoryItemSelectedInHand += itemInHand.SetBlock;
        itemsCount = new Dictionary<string, int>();
        for (int i = 0; i < inventory.Length; i++)
        {
            // Tells each cell its own index so that itemChanged reports which cell changed, which
            // UpdateItems relies on.
            inventory[i].SetIndex(i);
            inventory[i].itemChanged += UpdateItems;
        }
    }

    /// <summary>
    /// Does one pass over either the hotbar or the main area, and returns the quantity it could not
    /// place. It either fills empty cells or tops up cells holding the same item that are below
    /// maxQuantity.
    /// </summary>
    int AddItem(bool isQuick, bool searchEmptySpace, ItemDefinition item, int quantity = 1, int durability = -1)
    {
        if (quantity == 0 || item == null || inventory == null || inventory.Length == 0) return 0;
        // With quickAccessNum 5, the hotbar pass covers cells 0-4 and the main pass covers cells 5
        // to the end of the array.
        int start = isQuick ? 0 : quickAccessNum;
        int end = isQuick ? quickAccessNum : inventory.Length;
        int left = quantity;
        for (int i = start; i < end; i++)
        {
            if ((searchEmptySpace && inventory[i].IsEmpty()) ||
                (!searchEmptySpace && item == inventory[i].item &&
                 inventory[i].quantity != item.maxQuantity))
            {
                left = inventory[i].AddItem(item, left, durability);
                if (left == 0)
                {
                    // Everything fit, so the full requested quantity is counted.
                    AddItemToItemCount(item.id, quantity);
                    return 0;
                }
            }
        }
        // Partial success: only the quantity actually stored is counted, for example 10 requested
        // with 3 left gives 7.
        if(quantity != left)
        {
            AddItemToItemCount(item.id, quantity - left);
        }
        return left;
    }
    
    /// <summary>
    /// Returns the amount that did not fit anywhere. The order is: the selected hotbar slot, then
    /// matching stacks in the hotbar, then matching stacks in the main area, then empty hotbar
    /// cells, then empty main cells.
    /// </summary>
    public int AddItem(ItemDefinition item, int durability, int quantity)
    {
        int left = quantity;
        if (quickAccessSelectedIndex != -1)
        {
            // The selected slot is used first when it is empty or holds the same item with room
            // left. For example, 60 of 64 plus 10 requested stores 4 and carries 6 onward.
            if (inventory[quickAccessSelectedIndex].IsEmpty() ||
                (inventory[quickAccessSelectedIndex].item == item &&
                 inventory[quickAccessSelectedIndex].quantity < item.maxQuantity))
            {
                left = inventory[quickAccessSelectedIndex].AddItem(item, left, durability);
                if (left == 0)
                {
                    AddItemToItemCount(item.id, quantity);
                    return 0;
                }
                // The passes below count only what they store, so the part this slot took is
                // counted here.
                AddItemToItemCount(item.id, quantity - left);
            }
        }
        // Items with maxQuantity 1 never stack, so the top-up passes are skipped and they go
        // straight to empty cells.
        if (item.maxQuantity != 1)
        {
            left = AddItem(true, false, item, left);
            if (left == 0)return 0;

            left = AddItem(false, false, item, left);
            if (left == 0) return 0;
        }

        // Durability is only passed when filling empty cells; the stacking passes above use the
        // default -1.
        left = AddItem(true, true, item, left, durability);
        if (left == 0) return 0;

        left = AddItem(false, true, item, left, durability);
        return left;
    }

    /// <summary>
    /// Only tops up a cell that already holds the same item. An empty or different cell stores
    /// nothing, and the full quantity is returned.
    /// </summary>
    public int AddItemToIndex(ItemDefinition item, int index, int quantity = 1)
    {
        int left = quantity;
        if (inventory[index].item == item && inventory[index].quantity < item.maxQuantity)
        {
            left = inventory[index].AddItem(item, left, -1);
            if (left == 0)
            {
                AddItemToItemCount(item.id, quantity);
                return 0;
            }
        }

        if (quantity != left)
        {
            AddItemToItemCount(item.id, quantity - left);
        }
        return left;
    }

    public void AddItemCount(string id, int quantity)
    {
        AddItemToItemCount(id, quantity);
    }

    /// <summary>
    /// Removes from the selected hotbar slot and lowers itemsCount by what the cell actually had,
    /// at most the requested quantity.
    /// </summary>
    public void RemoveItem(int quantity = 1)
    {
        if (quantity > 0 && quickAccessSelectedIndex != -1 && !inventory[quickAccessSelectedIndex].IsEmpty())
        {
            string id = inventory[quickAccessSelectedIndex].item.id;
            AddItemToItemCount(id, inventory[quickAccessSelectedIndex].RemoveItem(quantity) - quantity);
        }
    }

    /// <summary>
    /// Takes from cells in index order until the quantity is covered. If the cells run out, only
    /// the part actually removed (the quantity less the last returned remainder) is subtracted
    /// from itemsCount.
    /// </summary>
    public void RemoveItem(string item, int quantity = 1)
    {
        int left = quantity;
        for (int i = 0; i < inventory.Length; i++)
        {
            // The cell and the id string are compared directly, so this matches cells holding the
            // item with this id.
            if (inventory[i] == item && inventory[i].quantity > 0)
            {
                left = inventory[i].RemoveItem(left);
                if (left == 0)
                {
                    AddItemToItemCount(item, -quantity);
                    return;
                }
            }
        }

        AddItemToItemCount(item, left - quantity);
        return;
    }

    public void ChangeQuickAccessIndex(bool changeRight)
    {
        // Coming from no selection, either direction selects slot 0.
        if (quickAccessSelectedIndex == -1)
        {
            quickAccessSelectedIndex = 0;
        }
        else if (changeRight)
        {
            quickAccessSelectedIndex++;
            // Wraps around, so with quickAccessNum 5, right from 4 goes to 0 and left from 0 goes
            // to 4.
            if (quickAccessSelectedIndex == quickAccessNum) quickAccessSelectedIndex = 0;
        }
        else
        {
            quickAccessSelectedIndex--;
            if(quickAccessSelectedIndex < 0) quickAccessSelectedIndex = quickAccessNum - 1;
        }
        UpdateSelectedItem();
    }
    public void ChangeQuickAccessIndex(int index)
    {
        // -1 clears the selection and resets the hand stats without calling UpdateSelectedItem,
        // which cannot take -1.
        if (index == -1)
        {
            quickAccessSelectedIndex = -1;
            SelectTool();
            return;
        }
        // Other out-of-range indexes are ignored and leave the selection unchanged.
        if(index<0 || index >= quickAccessNum)return;

        quickAccessSelectedIndex = index;
        UpdateSelectedItem();
    }

    /// <summary>
    /// Derives holdingTool, toolMaterial, blockDamage, damage and damageSpeed from the selected
    /// cell. An empty slot, a non-tool item, or no selection all fall back to hand values.
    /// </summary>
    public void SelectTool()
    {
        if (quickAccessSelectedIndex != -1 && !inventory[quickAccessSelectedIndex].IsEmpty())
        {
            if (inventory[quickAccessSelectedIndex].item.category == ITEM_CATEGORY.Tool)
            {
                // For tools, ToolInHandChanged only fires when the tool type differs from the one
                // held. The non-tool and empty branches always fire it.
                if (holdingTool != inventory[quickAccessSelectedIndex].item.tool)
                {
                    ToolInHandChanged?.Invoke(inventory[quickAccessSelectedIndex].item.tool);
                    holdingTool = inventory[quickAccessSelectedIndex].item.tool;
                }
                
                
                toolMaterial = inventory[quickAccessSelectedIndex].item.toolMaterial;
                // Mining strength is the material enum's numeric value, so the order of the
                // BlockMaterial values sets tool strength.
                blockDamage = (int) toolMaterial;
                damage = inventory[quickAccessSelectedIndex].item.damage;
                // damageSpeed is the reciprocal of the item speed; a speed of 2 gives 0.5.
                damageSpeed = 1 / inventory[quickAccessSelectedIndex].item.speed;
            }
            else
            {
                holdingTool = ToolType.Hand;
                toolMaterial = BlockMaterial.None;
                blockDamage = 1;
                damage = defaultDamage;
                damageSpeed = 1 / defaultDamageSpeed;
                // Blocks report ToolType.Block to listeners even though holdingTool is set to
                // Hand.
                ToolInHandChanged?.Invoke(inventory[quickAccessSelectedIndex].item.category == ITEM_CATEGORY.Block ? ToolType.Block : inventory[quickAccessSelectedIndex].item.tool);
            }
        }
        else
        {
            holdingTool = ToolType.Hand;
            toolMaterial = BlockMaterial.None;
            blockDamage = 1;
            damage = defaultDamage;
            damageSpeed = 1 / defaultDamageSpeed;
            ToolInHandChanged?.Invoke( ToolType.Hand);
        }
    }

    /// <summary>
    /// Pulls an out-of-range selection back to -1 and the hand to defaults, as index -1 does above;
    /// a valid one is refreshed.
    /// </summary>
    public void ChangeQuickAccessIndex()
    {
        if (quickAccessSelectedIndex < 0 || quickAccessSelectedIndex >= quickAccessNum)
        {
            quickAccessSelectedIndex = -1;
            SelectTool();
            return;
        }
        UpdateSelectedItem();
    }

    /// <summary>
    /// Selects the first hotbar slot holding the voxel. Failing that, it moves the first main-area
    /// match into the hotbar. If the voxel is in neither, nothing changes.
    /// </summary>
    public void FindItem(VoxelDefinition voxel)
    {
        for (int i = 0; i < quickAccessNum; i++)
            if (inventory[i].item != null && inventory[i].item.voxelType == voxel)
            {
                ChangeQuickAccessIndex(i);
                return;
            }

        for (int i = quickAccessNum; i < maxInventoryNum; i++)
            if (inventory[i].item != null && inventory[i].item.voxelType == voxel)
            {
                // Prefers the first empty hotbar slot. If none is empty, the current selection is
                // kept and its item is swapped out to the main cell.
                for (int j = 0; j < quickAccessNum; j++)
                    if (inventory[j].item == null)
                    {
                        quickAccessSelectedIndex = j;
                        break;
                    }

                // With no selection and no empty slot, slot 0 receives the item.
                if (quickAccessSelectedIndex == -1) quickAccessSelectedIndex = 0;
                SwitchItems(i, false, quickAccessSelectedIndex, false);
                ChangeQuickAccessIndex();
                return;
            }
    }

    /// <summary>
    /// Moves or swaps items between two cells, each of which is either an inventory cell or a chest
    /// slot. When both hold the same item, it merges the first into the second. Otherwise it swaps
    /// them fully.
    /// </summary>
    public void SwitchItems(int item1Index, bool item1Chest, int item2Index, bool item2Chest)
    {
        // Values are read from both locations before anything is written, so the swap below can
        // overwrite the first location safely.
        if(item1Index == -1 || item2Index == -1) return;
        ItemDefinition item1 = item1Chest ? chestManager.GetItem(item1Index) : inventory[item1Index].item;
        int item1Durability = 0;
        int item1Quantity = 0;
        if (item1)
        {
            item1Durability = item1Chest ? chestManager.GetItemDurability(item1Index) : inventory[item1Index].durability;
            item1Quantity = item1Chest ? chestManager.GetItemQuantity(item1Index) : inventory[item1Index].quantity;
        }

        ItemDefinition item2 = item2Chest ? chestManager.GetItem(item2Index) : inventory[item2Index].item;
        int item2Durability = 0;
        int item2Quantity = 0;
        if (item2)
        {
            item2Durability = item2Chest ? chestManager.GetItemDurability(item2Index) : inventory[item2Index].durability;
            item2Quantity = item2Chest ? chestManager.GetItemQuantity(item2Index) : inventory[item2Index].quantity;
        }

        // Nothing happens when the source is empty, has zero durability or has no quantity.
        if (item1 == null || item1Durability == 0 || item1Quantity <= 0) return;
        if (item1 == item2)
        {
            // The quantity left over is what did not fit into the target stack. left equal to
            // item1Quantity means nothing moved.
            int left = item2Chest ? chestManager.AddItem(item1, item2Index, item1Quantity) : AddItemToIndex(item1, item2Index, item1Quantity);
            if(item1Quantity != left)
            {
                // An inventory source loses the moved amount from itemsCount. For an
                // inventory-to-inventory merge, this cancels the amount AddItemToIndex just added,
                // so the net count is unchanged.
                if (!item1Chest) AddItemToItemCount(item1.id, left - item1Quantity);
                if(left == 0)
                {
                    if (item1Chest)
                    {
                        chestManager.Clear(item1Index);
                    }
                    else
                    {
                        inventory[item1Index].Clear();
                    }
                    return;
                }
                if (item1Chest)
                {
                    chestManager.SetQuantity(item1Index, left);
                }
                else
                {
                    // A partial merge leaves the remainder in the source cell.
                    inventory[item1Index].RemoveItem(item1Quantity - left);
                }
                return;
            }
        }
        else
        {
            // itemsCount only changes when an item crosses between chest and inventory. Leaving a
            // chest adds its quantity, and entering a chest subtracts it.
            if ((item1Chest && !item2Chest) || (!item1Chest && item2Chest))
            {
                if (item1) AddItemToItemCount(item1.id, item1Chest ? item1Quantity : -item1Quantity);
                if (item2) AddItemToItemCount(item2.id, item2Chest ? item2Quantity : -item2Quantity);
            }
            
            if (item1Chest)
            {
                chestManager.ChangeItem(item1Index, item2, item2Durability, item2Quantity);
            }
            else
            {
                inventory[item1Index].ChangeItem(item2, item2Durability, item2Quantity);
            }
            
            if (item2Chest)
            {
                chestManager.ChangeItem(item2Index, item1, item1Durability, item1Quantity);
            }
            else
            {
                inventory[item2Index].ChangeItem(item1, item1Durability, item1Quantity);
            }
        }
        
    }

    /// <summary>
    /// Handler for each cell's itemChanged, set up in Init. It routes the change to the hotbar or
    /// main-area event, and refreshes the hand if the selected cell changed.
    /// </summary>
    void UpdateItems(int index)
    {
        if (index < quickAccessNum)
        {
            QuickInventoryChanged?.Invoke(inventory[index].GetItem(), index);
            if (quickAccessSelectedIndex == index)
            {
                UpdateSelectedItem();
            }
        }
        else
        {
            InventoryChanged?.Invoke(inventory[index].GetItem(), index);
        }
    }

    /// <summary>
    /// Requires quickAccessSelectedIndex to be a valid cell index; every caller ensures it is not
    /// -1.
    /// </summary>
    void UpdateSelectedItem()
    {
        inventory[quickAccessSelectedIndex].Check();
        SelectTool();
        InventoryItemSelected?.Invoke(quickAccessSelectedIndex, true);
        InventoryItemSelectedInHand?.Invoke(inventory[quickAccessSelectedIndex].item);
    }

    public bool CheckIfAvailable(ItemDefinition item, int quantity)
    {
        // Null items and ids never counted give false. Otherwise the count must be at least the
        // quantity, so a count of 5 covers 5.
        return item && itemsCount.ContainsKey(item.id) && !(itemsCount[item.id] < quantity);
    }

    public bool CheckHand(ItemDefinition item)
    {
        if (item && quickAccessSelectedIndex != -1 &&
            inventory[quickAccessSelectedIndex].item == item) return true;
        return false;
    }

    void ClearInventory()
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            inventory[i].Clear();
        }
    }

    /// <summary>
    /// The main range here ends at maxInventoryNum, not inventory.Length.
    /// </summary>
    void ClearInventory(bool isQuick)
    {
        int start = isQuick ? 0 : quickAccessNum;
        int end = isQuick ? quickAccessNum : maxInventoryNum;
        for (int i = start; i < end; i++)
        {
            inventory[i].Clear();
        }
    }

    public bool CheckIfCanCraft(CraftingRecipe recipe)
    {
        // Every ingredient must be covered by itemsCount, so chest contents do not count toward
        // crafting.
        for (int i = 0; i < recipe.GetIngridientsLength(); i++)
        {
            if(!CheckIfAvailable(recipe.GetItem(i), recipe.GetIngridientsQuantity(i))) return false;
        }

        return true;
    }

    public void AddExperience(ActionExperience action, int quantity=1)
    {
        AddExperience(actionExperience[(int)action], quantity);
    }

    public void AddExperience(int newExperience, int quantity = 1)
    {
        VoxelPlayEnvironment.instance.experience += newExperience * quantity;
        // At most one level is gained per call, and any excess experience is dropped when it
        // resets to 0. Example: level 1 with 480 gaining 30 reaches 510 ≥ 500, becoming level 2
        // with 0 experience and +2 points.
        if (level + 1 < levelList.Length && levelList[level + 1] <= VoxelPlayEnvironment.instance.experience)
        {
            level++;
            VoxelPlayEnvironment.instance.experience = 0;
            VoxelPlayEnvironment.instance.level = level;
            VoxelPlayEnvironment.instance.levelPoints += levelPointsList[level >= levelPointsList.Length ? levelPointsList.Length - 1 : level];
        }
        // Reports current experience and the next threshold. At the last level, the current
        // level's threshold is reported instead.
        ExperienceChange?.Invoke(VoxelPlayEnvironment.instance.experience, level + 1 < levelList.Length ? levelList[level + 1] : levelList[level]);

    }

    public void SubstractExperience(int newExperience)
    {
        VoxelPlayEnvironment.instance.experience -= newExperience;
        // Drops at most one level per call and never below 1. Level points and the
        // ExperienceChange event are untouched.
        if (level - 1 >= 1 && levelList[level - 1] > VoxelPlayEnvironment.instance.experience)
        {
            level--;
            VoxelPlayEnvironment.instance.level = level;
        }
    }

    public void UseToolInHand(int damage = 1)
    {
        // Any non-empty selected item loses durability, not only tools.
        if (quickAccessSelectedIndex >= 0 && !inventory[quickAccessSelectedIndex].IsEmpty())
        {
            inventory[quickAccessSelectedIndex].durability -= damage;
            // A worn-out item is removed from itemsCount and its cell. holdingTool and
            // toolMaterial return to hand values.
            if (inventory[quickAccessSelectedIndex].durability <= 0)
            {
                AddItemToItemCount(inventory[quickAccessSelectedIndex].item.id, -inventory[quickAccessSelectedIndex].quantity);
                inventory[quickAccessSelectedIndex].Clear();
                holdingTool = ToolType.Hand;
                toolMaterial = BlockMaterial.None;
            }

            // Fired directly, so listeners see the new durability or the emptied slot.
            QuickInventoryChanged?.Invoke(inventory[quickAccessSelectedIndex].GetItem(), quickAccessSelectedIndex);
        }
    }

    public void Save(string path)
    {
        // Mobs, doors and the experience file are written first. The "Inv" file then holds the
        // inventory, then a flag with chest data, then a flag with smelting data, in the order
        // Load reads them.
        MobStarter.SaveMobs(path);
        InteractablesManager.SaveDoors(path);
        SaveExp(path);
        using (BinaryWriter bw = new BinaryWriter(File.Open(path + "Inv", FileMode.Create)))
        {
            SaveSystem.SaveInventory(bw, inventory);
            if (chestManager)
            {
                bw.Write(true);
                chestManager.Save(bw);
            }
            else
            {
                bw.Write(false);
            }
            
            if (InteractablesManager.smeltingManager)
            {
                bw.Write(true);
                InteractablesManager.smeltingManager.Save(bw);
            }
            else
            {
                bw.Write(false);
            }
            
        }
    }

    public void SaveExp(string path)
    {
        using (BinaryWriter bw = new BinaryWriter(File.Open(path + "Exp", FileMode.Create)))
        {
            bw.Write(VoxelPlayEnvironment.instance.experience);
            bw.Write(VoxelPlayEnvironment.instance.level);
            bw.Write(VoxelPlayEnvironment.instance.levelPoints);
            bw.Write(health);
            // Timers are stored as time remaining relative to Time.time, since the game clock
            // restarts. For example, 105 at time 100 saves 5, and loading at time 3 restores 8.
            bw.Write(timeSinceLastDamage - Time.time);
            bw.Write(timeSinceLastRestore - Time.time);
            // The field order here must match the reads in LoadExp exactly.
            bw.Write(fallValue);
            bw.Write(timeInWater);
            bw.Write(timeTillNextDrownDamage);
            SaveSystem.EncodeVector3Binary(bw, spawnPoint);
        }
    }
    /// <summary>
    /// Removes each save file for this path that exists; missing files are skipped.
    /// </summary>
    public void Delete(string path)
    {
        string file = path + "Inv";
        if(File.Exists(file)) File.Delete(file);
        
        file = path + "Exp";
        if(File.Exists(file)) File.Delete(file);

        file = path + "Chunks";
        if(File.Exists(file)) File.Delete(file);

        file = path + "Mobs";
        if(File.Exists(file)) File.Delete(file);

        file = path + "Door";
        if(File.Exists(file)) File.Delete(file);
    }

    public void Load(string path)
    {
        MobStarter.LoadMobs(path);
        InteractablesManager.LoadDoors(path);
        LoadExp(path);
        string file = path + "Inv";
        if (File.Exists(file))
        {
            // Cells and counts are reset only when an inventory file exists. LoadInventory then
            // rebuilds both.
            ClearInventory();
            itemsCount.Clear();
            using (BinaryReader br = new BinaryReader(File.Open(file, FileMode.Open)))
            {
                LoadInventory(br);
                // Each flag is read only if bytes remain, so a file that ends after the inventory
                // still loads.
                if (br.BaseStream.Position != br.BaseStream.Length && br.ReadBoolean())
                {
                    chestManager.Load(br);
                }
                if (br.BaseStream.Position != br.BaseStream.Length && br.ReadBoolean())
                {
                    InteractablesManager.smeltingManager.Load(br);
                }
            }
        }
    }

    void LoadInventory(BinaryReader br)
    {
        // The format is a count, then pairs of cell index and item. Cells not listed stay cleared.
        int count = br.ReadInt32();
        int index;
        for (int i = 0; i < count; i++)
        {
            index = br.ReadInt32();
            inventory[index].ChangeItem(SaveSystem.LoadItem(br));
            if (!inventory[index].IsEmpty())
            {
                // Loaded items are added back into itemsCount, which Load empties with the cells.
                AddItemToItemCount(inventory[index].item.id, inventory[index].quantity);
            }
        }
    }

    public void LoadExp(string path)
    {
        string file = path + "Exp";
        if (File.Exists(file))
        {
            using (BinaryReader br = new BinaryReader(File.Open(file, FileMode.Open)))
            {
                VoxelPlayEnvironment.instance.experience = br.ReadInt32();
                VoxelPlayEnvironment.instance.level = br.ReadInt32();
                level = VoxelPlayEnvironment.instance.level;
                VoxelPlayEnvironment.instance.levelPoints = br.ReadInt32();
                // Data after levelPoints is optional. Health and the timers load only when
                // present, and the spawn point loads only if bytes remain after them.
                if (br.BaseStream.Position != br.BaseStream.Length)
                {
                    health = br.ReadInt32();
                    // Regeneration is re-enabled if the loaded health is below full.
                    restoreHealth = health < defaultHealth;
                    ChangeHealth?.Invoke(health);
                    timeSinceLastDamage = br.ReadSingle() + Time.time;
                    timeSinceLastRestore = br.ReadSingle() + Time.time;
                    fallValue = br.ReadSingle();
                    timeInWater = br.ReadSingle();
                    timeTillNextDrownDamage = br.ReadSingle();
                    if (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        spawnPoint = SaveSystem.DecodeVector3Binary(br);
                    }
                }
            }
        }
        else
        {
            // With no file, progress restarts at level 1 while health and spawn point stay as they
            // were.
            VoxelPlayEnvironment.instance.level = 1;
            level = 1;
            VoxelPlayEnvironment.instance.levelPoints = 0;
            VoxelPlayEnvironment.instance.experience = 0;
        }
        ExperienceChange?.Invoke(VoxelPlayEnvironment.instance.experience, level + 1 < levelList.Length ? levelList[level + 1] : levelList[level]);
    }

    /// <summary>
    /// Drops a whole stack as a recoverable voxel and empties its location. Only the inventory path
    /// changes itemsCount, since chest contents are not counted. The inventory cell must not be
    /// empty.
    /// </summary>
    public void ThrowAwayItems(bool isChest, int index, Vector3 position)
    {
        if (isChest)
        {
            VoxelPlayEnvironment.instance.CreateRecoverableVoxel(position, chestManager.GetItem(index), Color.white,
                1, chestManager.GetItemQuantity(index), chestManager.GetItemDurability(index), 2.5f);
            chestManager.Clear(index);
        }
        else
        {
            VoxelPlayEnvironment.instance.CreateRecoverableVoxel(position, inventory[index].item, Color.white,
                1, inventory[index].quantity, inventory[index].durability, 2.5f);
            AddItemToItemCount(inventory[index].item.id, -inventory[index].quantity);
            inventory[index].Clear();
        }
    }

    public List<InventoryItem> GetAllInventory()
    {
        List<InventoryItem> items = new List<InventoryItem>();
        for (int i = 0; i < inventory.Length; i++)
        {
            items.Add(inventory[i].GetItem());
        }

        return items;
    }

    public void GetInventoryNum(out int quick, out int inventory)
    {
        quick = quickAccessNum;
        inventory = maxInventoryNum;
    }

    public List<InventoryCell> GetFuel()
    {
        List<InventoryCell> cells = new List<InventoryCell>();
        for (int i = 0; i < inventory.Length; i++)
        {
            // Returns the live cells, so changes made through the list affect the inventory.
            if (inventory != null && inventory[i].CanBurn())cells.Add(inventory[i]);
        }

        return cells;
    }

    public InventoryItem GetItem(int index)
    {
        return inventory[index].GetItem();
    }

    public string GetItemName(bool isChest, int index)
    {
        if (isChest) return chestManager.GetName(index);

        if (!inventory[index].IsEmpty()) return inventory[index].GetName();
        
        // An empty inventory cell gives an empty string rather than null.
        return string.Empty;
    }

    public float startingFallDamageValue = 4;
    public int fallDamagePerBlock = 1;
    /// <summary>
    /// fallValue, timeInWater and timeTillNextDrownDamage are persisted by SaveExp.
    /// </summary>
    [NonSerialized] [Header("Fall Damage")] public float fallValue;

    [Header("Drowning Damage")]
    public float timeInWater;
    public float timeTillStartDrown = 4f;
    public int drowningDamagePerSecond = 2;
    public float timeTillNextDrownDamage;

    /// <summary>
    /// timeSinceLastDamage and timeSinceLastRestore hold absolute Time.time values before which
    /// healing is blocked, not elapsed times.
    /// </summary>
    [Header("Healing")]
    float timeSinceLastDamage;
    public float timeForDamage = 5;
    float timeSinceLastRestore;
    public float timeForRestore = 4;
    /// <summary>
    /// Cleared whenever health reaches full or zero.
    /// </summary>
    public bool restoreHealth = false;
    
    /// <summary>
    /// Mining damage per hit. canFall is true only when the block needs no material, or the held
    /// tool matches the required one with a good enough material.
    /// </summary>
    public float GetDamage(BlockMaterial requiredMaterial, ToolType requiredTool, out bool canFall)
    {
        canFall = false;
        if (requiredMaterial == BlockMaterial.None || (holdingTool == requiredTool && toolMaterial.BetterOREqual(requiredMaterial)))
        {
            canFall = true;
            // The bare hand on a block that needs no material gives 1 × 0.66667. The matching tool
            // multiplies its blockDamage instead.
            return ((holdingTool == requiredTool) ? blockDamage : 1) * 0.66667f;
        }
        // Without the right tool, damage still applies at a 0.2 factor but the block cannot fall.
        return  blockDamage * 0.2f;
    }

    public int GetDamage()
    {
        return damage;
    }

    private void AddItemToItemCount(string id, int quantity)
    {
        if (itemsCount.ContainsKey(id))
        {
            itemsCount[id] += quantity;
        }
        else
        {
            itemsCount.Add(id, quantity);
        }
        // Fires on every change, including zero-sum ones such as merges between inventory cells.
        if(InventoryUpdate!=null)InventoryUpdate();
    }

    public void Damage(int damage, Element damageElement)
    {
        // Ignored once health is 0 or less, or for zero damage. Negative damage heals but does not
        // delay regeneration.
        if (health > 0f && damage != 0)
        {
            this.health -= damage;
            if (damage > 0)
                this.timeSinceLastDamage = Time.time + timeForDamage;
            restoreHealth = true;
            // Caps overhealing: health 20 with damage -3 becomes 23, then is capped to 20.
            if (health >= defaultHealth)
            {
                health = defaultHealth;
                restoreHealth = false;
            }
            ChangeHealth?.Invoke(this.health);
            // On death the hit sound is skipped; Die plays its own sound.
            if (this.health <= 0)
            {
                restoreHealth = false;
                Die();
                return;
            }

            audioSource.clip = hitSounds[Random.Range(0, hitSounds.Length)];
            audioSource.Play();
        }
    }

    public void Damage(int damage, Element damageElement, Transform attacker)
    {
        // The attacker is ignored.
        Damage(damage, damageElement);
    }

    public void Heal(int heal)
    {
        // Shares Damage's rules. A negative heal can kill and then calls Die.
        if (health > 0 && heal != 0)
        {
            health += heal;
            restoreHealth = true;
            if (health >= defaultHealth)
            {
                health = defaultHealth;
                restoreHealth = false;
            }
            ChangeHealth?.Invoke(health);
            if (health <= 0)
            {
                Die();
            }
        }
    }

    /// <summary>
    /// Restores health in place. Position and inventory are left as they are.
    /// </summary>
    public void Respawn()
    {
        health = defaultHealth;
        ChangeHealth?.Invoke(health);
        if (timeInWater > 0)
        {
            timeInWater = Time.time;
        }
    }

    public void RespawnAtSpawnPoint()
    {
        health = defaultHealth;
        ChangeHealth?.Invoke(health);
        if (timeInWater > 0)
        {
            timeInWater = Time.time;
        }
        // The inventory is dropped where the player died before the player is moved to spawnPoint.
        RemoveInventory();

        VoxelPlayEnvironment.instance.player.transform.position = spawnPoint;
    }

    /// <summary>
    /// Only plays the death sound and notifies the mob and interactables managers. Health and
    /// inventory are reset by the respawn methods.
    /// </summary>
    public void Die()
    {
        audioSource.clip = deathSound;
        audioSource.Play();
        MobStarter.OnPlayerDeath();
        InteractablesManager.OnDeath();
    }

    void RemoveInventory()
    {
        Vector3 pos = VoxelPlayEnvironment.instance.player.transform.position;
        for (int i = 0; i < inventory.Length; i++)
        {
            if (!inventory[i].IsEmpty())
            {
                VoxelPlayEnvironment.instance.CreateRecoverableVoxel(pos, inventory[i].item, Color.white,
                                    1, inventory[i].quantity, inventory[i].durability, 120);
                AddItemToItemCount(inventory[i].item.id, -inventory[i].quantity);
                inventory[i].Clear();
            }
        }
    }

    public void RestoreHealth()
    {
        // Adds one point per call once both timers have passed. With timeForRestore 4, healing is
        // at most one point every 4 seconds.
        if (health > 0 && Time.time>= timeSinceLastDamage && Time.time >= timeSinceLastRestore)
        {
            health += 1;
            if (health >= defaultHealth)
            {
                health = defaultHealth;
                restoreHealth = false;
            }
            ChangeHealth?.Invoke(this.health);
            timeSinceLastRestore = Time.time + timeForRestore;
        }
    }

    public void NewSpawnPoint(Vector3 point)
    {
        Debug.Log("new spawn point");
        // Takes effect on the next RespawnAtSpawnPoint and is written by SaveExp.
        spawnPoint = point;
    }
}
