/*
 * Keeps every furnace in the world in a table keyed by block position and tracks the one whose
 * window is open. It moves fuel, input items and smelted results between that furnace and the
 * player's inventory, and reports each change through the public Action events. OpenWindow sets
 * currentFurnace, and the add, remove and recipe methods all read it; CloseWindow clears it. One
 * coroutine ticks all furnaces every half second until none reports work left. Save writes the
 * furnace table and Load rebuilds it, restarting the coroutine if any saved furnace was smelting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;
using System.IO;
using System;

public class Smelting : MonoBehaviour
{
    /// <summary>
    /// Every event is raised with ?.Invoke, so each one may be left without a subscriber.
    /// </summary>
    public System.Action<ItemDefinition, int, CellState> smeltingItemUpdate;
    public System.Action<ItemDefinition, int> smeltingResult;
    public System.Action<ItemDefinition, int> fuelUpdate;
    public System.Action<CellState> SetButton;
    public System.Action<float> fuelLeftUpdate;
    public System.Action<float> smeltingTimeUpdate;
    public System.Action<List<InventoryCell>> FurnaceOpen;
    public System.Action<int, int> fuelCellUpdate;
    public System.Action<string> changeText;

    /// <summary>
    /// This is the coroutine period in seconds. timeToSmelt is overwritten with a tenth of it each
    /// time ProcessSmelting starts, so 0.5 gives 0.05.
    /// </summary>
    private float timeBetweensChecks = 0.5f;
    private float timeToSmelt = 0.05f;

    /// <summary>
    /// Index into fuelInventory of the cell last fed from by AddFuel(int), so RemoveFuel can put
    /// fuel back into that same cell. -1 means no cell is remembered.
    /// </summary>
    private int fuelIndex = -1;

    /// <summary>
    /// True while the shared coroutine is still looping. Load also sets it when a saved furnace was
    /// running.
    /// </summary>
    private bool smeltingRunning;

    /// <summary>
    /// Entries are created lazily by OpenWindow and by Load. An entry is dropped only by
    /// DestroyFurnace.
    /// </summary>
    public Dictionary<Vector3, Furnace> furnaces;
    public List<InventoryCell> fuelInventory;
    VoxelPlayEnvironment env;

    public Furnace currentFurnace;

    private void Awake()
    {
        // Registering in Awake makes the manager reachable through InteractablesManager before any
        // Start runs.
        InteractablesManager.smeltingManager = this;
    }
    void Start()
    {
        env = VoxelPlayEnvironment.instance;
        // Load adds to this dictionary, so it relies on Start having run first.
        furnaces = new Dictionary<Vector3, Furnace>();
    }

    public void CellClicked(int index)
    {
        // Window cells map as 0 for fuel, 1 for input and 2 for result. Fuel and input give back
        // one unit per click, the result gives back its whole stack, and any other index does
        // nothing.
        switch (index)
        {
            case 0: RemoveFuel();
                break;
            case 1: RemoveSmeltingItem();
                break;
            case 2: RemoveResult();
                break;
            default: break;
        }
    }

    /// <summary>
    /// Fuel is accepted in two cases: it matches the loaded fuel, whose count grows, or the furnace
    /// holds no fuel, in which case the new fuel takes its place.
    /// </summary>
    public void AddFuel(ItemDefinition fuel, int quantity = 1)
    {
        if(fuel == currentFurnace.fuel)
        {
            currentFurnace.fuelQuantity += quantity;
            
        } else if(currentFurnace.fuel == null)
        {
            currentFurnace.fuel = fuel;
            currentFurnace.fuelQuantity = quantity;
        }

        env.playerInventory.AddItemCount(currentFurnace.fuel.id, -quantity);
        fuelUpdate?.Invoke(fuel, currentFurnace.fuelQuantity);
    }

    public void AddFuel(InventoryItem fuel)
    {
        // Unpacks an InventoryItem and passes its item and whole quantity on.
        AddFuel(fuel.item, fuel.quantity);
    }

    public void RemoveFuel(int quantity = 1)
    {
        if(currentFurnace.fuel != null && currentFurnace.fuelQuantity > 0)
        {
            // If the remembered cell now holds a different item or has no room, forget it and fall
            // back to the general inventory.
            if (fuelIndex != -1)
            {
                // The cell is used if it holds the same fuel with room for the amount, or if it is
                // empty. For example, a cell at 63 with a max of 64 takes 1 more.
                if((fuelInventory[fuelIndex].item == currentFurnace.fuel && fuelInventory[fuelIndex].quantity + quantity <= currentFurnace.fuel.maxQuantity) || fuelInventory[fuelIndex].item == null)
                {
                    fuelInventory[fuelIndex].AddItem(currentFurnace.fuel, quantity, -1);
                    // The cell receives the item, and the inventory's per-id count is raised
                    // separately. This mirrors AddFuel(int), which pairs RemoveItem with
                    // AddItemCount.
                    env.playerInventory.AddItemCount(currentFurnace.fuel.id, quantity);
                    fuelCellUpdate?.Invoke(fuelIndex, fuelInventory[fuelIndex].quantity);
                } else
                {
                    fuelIndex = -1;
                }

            }

            if (fuelIndex == -1)
            {
                // AddItem counts the part that fit and returns the rest, which is dropped at the
                // player.
                int output = env.playerInventory.AddItem(currentFurnace.fuel, -1, quantity);
                if (output > 0)
                {
                    env.CreateRecoverableVoxel(env.characterController.transform.position, currentFurnace.fuel, Color.white, 1f, output);
                }
            }
            // When the last unit leaves, the fuel slot is cleared and fuelIndex is reset, so a
            // later fuel does not target the old cell.
            currentFurnace.fuelQuantity -= quantity;
            if(currentFurnace.fuelQuantity == 0)
            {
                currentFurnace.fuel = null;
                currentFurnace.fuelQuantity = 0;
                fuelIndex = -1;
            }
            
            fuelUpdate?.Invoke(currentFurnace.fuel, currentFurnace.fuelQuantity);
        }
    }

    /// <summary>
    /// A different item replaces the held one and its count outright. No event is raised here.
    /// </summary>
    public void AddSmeltingItem(ItemDefinition item, int quantity)
    {
        if (currentFurnace.smeltingItem == item)
        {
            currentFurnace.smeltingItemQuantity += quantity;
        }
        else 
        {
            currentFurnace.smeltingItem = item;
            currentFurnace.smeltingItemQuantity = quantity;
        }
    }

    public void AddSmeltingItem(InventoryItem item)
    {
        AddSmeltingItem(item.item, item.quantity);
    }

    public void RemoveSmeltingItem()
    {
        RemoveSmeltingItem(1);
    }

    /// <summary>
    /// Gives back up to quantity units of the input. It then clears the input and recipe if nothing
    /// is left.
    /// </summary>
    public void RemoveSmeltingItem(int quantity)
    {
        if(currentFurnace.smeltingItem != null && currentFurnace.smeltingItemQuantity > 0)
        {
            // Gives back at most what is held. With 3 held and 5 asked, 3 go back; what does not
            // fit is dropped at the player.
            int output = env.playerInventory.AddItem(currentFurnace.smeltingItem, -1, currentFurnace.smeltingItemQuantity < quantity ? currentFurnace.smeltingItemQuantity : quantity);
            if (output > 0)
            {
                env.CreateRecoverableVoxel(env.characterController.transform.position, currentFurnace.smeltingItem, Color.white, 1f, output);
            }
            currentFurnace.smeltingItemQuantity -= quantity;
        }
        // Once the input runs out while a recipe is set, the recipe goes too, the button locks and
        // the label is blanked.
        if (currentFurnace.recipe != null && currentFurnace.smeltingItemQuantity <= 0)
        {
            currentFurnace.smeltingItem = null;
            currentFurnace.smeltingItemQuantity = 0;
            currentFurnace.recipe = null;
            SetButton?.Invoke(CellState.Locked);
            changeText?.Invoke(string.Empty);
        }

        // The input cell is refreshed on every call, even when nothing was held.
        smeltingItemUpdate?.Invoke(currentFurnace.smeltingItem, currentFurnace.smeltingItemQuantity, CellState.Normal);
    }

    public void RemoveResult()
    {
        // Crafting experience is awarded for the whole stack before it is moved.
        if(currentFurnace.resultSlot != null && currentFurnace.resultQuantity > 0)
        {
            env.playerLevel.AddExperience(ActionExperience.Craft, currentFurnace.resultQuantity);
            // AddItem returns the part that did not fit. Any leftover is dropped at the player,
            // and the slot is emptied in both branches.
            currentFurnace.resultQuantity = env.playerInventory.AddItem(currentFurnace.resultSlot, -1, currentFurnace.resultQuantity);
            if (currentFurnace.resultQuantity <= 0)
            {
                currentFurnace.resultSlot = null;
                currentFurnace.resultQuantity = 0;
            } else
            {
                env.CreateRecoverableVoxel(env.characterController.transform.position, currentFurnace.resultSlot, Color.white, 1f, currentFurnace.resultQuantity);
                currentFurnace.resultSlot = null;
                currentFurnace.resultQuantity = 0;
            }
            // Listeners always receive an empty slot here, because both branches above cleared it.
            smeltingResult?.Invoke(currentFurnace.resultSlot, currentFurnace.resultQuantity);
            
        }
    }

    public void SmeltingButtonClicked()
    {
        // The window may show a recipe that RecipeSelected refused (furnace busy or result slot
        // holding another item), so the furnace can have none. The first click on a locked recipe
        // unlocks it, and a later click starts smelting.
        if (currentFurnace == null || currentFurnace.recipe == null)
            return;
        if (currentFurnace.recipe.isUnlocked)
        {
            StartSmelting();
        }
        else
        {
            currentFurnace.recipe.UnlockRecipe();
        }
    }
    public void StartSmelting()
    {
        // StartSmelt decides whether this furnace can begin. When it returns false, nothing is
        // started.
        if (currentFurnace.StartSmelt())
        {
            // One coroutine serves all furnaces, so it is started only when none is running. One
            // still in its last wait would go on beside the new one, so it is stopped first.
            if (!smeltingRunning)
            {
                StopAllCoroutines();
                StartCoroutine("ProcessSmelting");
            }
        }
    }
    
    void StartSmeltingAfterLoad()
    {
        // There is no smeltingRunning guard here, because Load has already set the flag before
        // calling this.
        StartCoroutine("ProcessSmelting");
    }

    IEnumerator ProcessSmelting()
    {
        // Keeps timeToSmelt at a tenth of the check period. For example, 0.5 gives 0.05.
        timeToSmelt = timeBetweensChecks * 0.1f;
        // One WaitForSeconds object is reused for every pass.
        WaitForSeconds wait = new WaitForSeconds(timeBetweensChecks);
        do
        {
            // The flag is reset each pass and set again by any furnace whose ProcessSmelting
            // returns true. The loop therefore ends after the first pass in which all furnaces
            // report false.
            smeltingRunning = false;
            foreach (KeyValuePair<Vector3, Furnace> kv in furnaces)
            {
                if (kv.Value.ProcessSmelting(timeBetweensChecks, timeToSmelt))
                {
                    smeltingRunning = true;
                    // Only the furnace whose window is open pushes its state to the listeners.
                    if(currentFurnace == kv.Value)
                    {
                        fuelUpdate?.Invoke(kv.Value.fuel, kv.Value.fuelQuantity);
                        // Sends the remaining burn time as a share of the lit unit's full burn
                        // time.
                        fuelLeftUpdate?.Invoke(kv.Value.fuelLeft / kv.Value.fuelDurabity);
                        smeltingTimeUpdate?.Invoke(kv.Value.timeTillSmelt);
                        smeltingResult?.Invoke(kv.Value.resultSlot, kv.Value.resultQuantity);
                        smeltingItemUpdate?.Invoke(kv.Value.smeltingItem, kv.Value.smeltingItemQuantity, CellState.Normal);
                        if (currentFurnace.recipe == null) {
                            changeText?.Invoke(string.Empty);
                        }
                            
                    }
                }   
            }
            yield return wait;
        } while (smeltingRunning);
        smeltingRunning = false;
    }

    public void OpenWindow(Vector3 position)
    {
        // Reuses the furnace stored at this position, or creates and stores a new empty one.
        if(furnaces.ContainsKey(position))
        {
            furnaces.TryGetValue(position, out currentFurnace);
        } else
        {
            currentFurnace = new Furnace(position);
            furnaces.Add(position, currentFurnace);
        }
        // A stored entry can be null, as Save's null flag allows. In that case no event is sent.
        if (currentFurnace == null)
            return;
        fuelUpdate?.Invoke(currentFurnace.fuel, currentFurnace.fuelQuantity);
        // The fuel left is a share of the lit unit's burn time, as in ProcessSmelting; before any
        // unit was lit this sends 0.
        fuelLeftUpdate?.Invoke(currentFurnace.fuelDurabity <= 0 ? 0f : currentFurnace.fuelLeft / currentFurnace.fuelDurabity);
        smeltingTimeUpdate?.Invoke(currentFurnace.timeTillSmelt);
        smeltingResult?.Invoke(currentFurnace.resultSlot, currentFurnace.resultQuantity);
        smeltingItemUpdate?.Invoke(currentFurnace.smeltingItem, currentFurnace.smeltingItemQuantity, CellState.Normal);
        // The fuel list is re-read on each open, and fuelIndex points into this list.
        fuelInventory = env.playerInventory.GetFuel();
        
        // A furnace that already has a recipe gets an active button and its result name on the
        // label.
        if(currentFurnace.recipe != null) 
        {
            SetButton?.Invoke(CellState.Normal);
            changeText?.Invoke(currentFurnace.recipe.GetResultName());
        } else
        {
            SetButton?.Invoke(CellState.Locked);
        }

        // FurnaceOpen is raised last, after the slot events above.
        FurnaceOpen?.Invoke(fuelInventory);
    }

    public void CloseWindow()
    {
        // After this, methods that read currentFurnace need OpenWindow to be called again first.
        fuelIndex = -1;
        currentFurnace = null;
    }

    public void DestroyFurnace(Vector3 position)
    {
        if (furnaces.ContainsKey(position))
        {
            // The entry is removed first. Then each non-empty slot is dropped as a recoverable
            // item at the furnace's position.
            furnaces.TryGetValue(position, out Furnace f);
            if (f != null)
            {
                furnaces.Remove(position);
                if (!f.isEmptyItem())
                {
                    env.CreateRecoverableVoxel(position, f.smeltingItem, Color.white, 1f, f.smeltingItemQuantity);
                }
                if (!f.isEmptyFuel())
                {
                    env.CreateRecoverableVoxel(position, f.fuel, Color.white, 1f, f.fuelQuantity);
                }
                if (!f.isEmptyResult())
                {
                    env.CreateRecoverableVoxel(position, f.resultSlot, Color.white, 1f, f.resultQuantity);
                }
            }
        }
    }

    public void AddFuel(int index)
    {
        // A negative index is ignored. Otherwise one unit moves from the cell into the furnace, if
        // it matches the loaded fuel or the furnace has none, and the cell is remembered.
        if (index >= 0 && fuelInventory[index].quantity > 0)
        {
            if (fuelInventory[index].item == currentFurnace.fuel || currentFurnace.isEmptyFuel())
            {
                AddFuel(fuelInventory[index].item, 1);
                fuelInventory[index].RemoveItem(1);
                fuelIndex = index;
                fuelCellUpdate?.Invoke(index, fuelInventory[index].quantity);
            }
        }
    }

    public void RecipeSelected(CraftingRecipe recipe, CellState state)
    {
        // A recipe is taken only if it is already set or the furnace is idle, and only if the
        // result slot is empty or holds this recipe's result.
        if (currentFurnace.recipe == recipe || !currentFurnace.smeltingRunning) { 
        if (recipe.result == currentFurnace.resultSlot || currentFurnace.isEmptyResult())
        {
                if (currentFurnace.recipe != recipe)
                {
                    changeText?.Invoke(recipe.GetResultName());
                }
            // The recipe's first item is the item that goes into the input slot.
            ItemDefinition item = recipe.GetItem(0);
            // A zero or negative count is treated as an empty input slot.
            if (currentFurnace.smeltingItem == null || currentFurnace.smeltingItemQuantity <= 0) { 
                    currentFurnace.smeltingItem = null;
                currentFurnace.smeltingItemQuantity = 0;
            }

            // A different input is given back to the player and replaced by the recipe's item.
            // This happens only while the furnace is idle.
            if (currentFurnace.smeltingItem != null && currentFurnace.smeltingItem != item)
            {
                    if (currentFurnace.smeltingRunning)
                    {
                        return;
                    }

                RemoveSmeltingItem(currentFurnace.smeltingItemQuantity);
                currentFurnace.smeltingItem = item;
            }

            // In the Normal state one unit moves from the inventory if the player has it. Other
            // states only show a single item in the input cell without moving anything.
            if (state == CellState.Normal)
            {
                if (env.playerInventory.CheckIfAvailable(item, 1))
                {
                    env.playerInventory.RemoveItem(item.id, 1);
                    currentFurnace.smeltingItem = item;
                    currentFurnace.smeltingItemQuantity++;
                    smeltingItemUpdate?.Invoke(item, currentFurnace.smeltingItemQuantity, state);
                }
                    
            }
            else {
                smeltingItemUpdate?.Invoke(item, 1, state);
            }
            // The recipe is stored even when no unit could be taken.
            currentFurnace.recipe = recipe;
        }
    }
}

    public void Save(BinaryWriter bw)
    {
        // The layout is the entry count, then for each entry a presence flag followed by
        // Furnace.Save's data. Load reads back in this same order.
        bw.Write(furnaces.Count);
        foreach (KeyValuePair<Vector3, Furnace> kv in furnaces)
        {
            if (kv.Value != null)
            {
                bw.Write(true);
                kv.Value.Save(bw);
            } else
                bw.Write(false);
        }
    }

    public void Load(BinaryReader br)
    {
        int size = br.ReadInt32();
        for(int i = 0; i < size; i++)
        {
            if(br.ReadBoolean())
            {
                // Each furnace record holds its position, three flagged optional stacks (fuel,
                // input, result), and a running flag followed by three floats.
                Vector3 position = SaveSystem.DecodeVector3Binary(br);
                Furnace f = new Furnace(position);
                // Dictionary.Add throws if this position is already present.
                furnaces.Add(position, f);
                if(br.ReadBoolean())
                {
                    f.SetFuel(SaveSystem.LoadItem(br));
                }
                
                if (br.ReadBoolean())
                {
                    f.SetItem(SaveSystem.LoadItem(br));
                }

                if (br.ReadBoolean())
                {
                    f.SetResult(SaveSystem.LoadItem(br));
                }

                if (br.ReadBoolean())
                {
                    f.smeltingRunning = true;
                    f.timeTillSmelt = br.ReadSingle();
                    f.fuelLeft = br.ReadSingle();
                    f.fuelDurabity = br.ReadSingle();
                    if (!f.isEmptyItem())
                    {
                        // The recipe is not stored in the save data, so it is looked up again from
                        // the input item.
                        f.recipe = VoxelPlayEnvironment.instance.craftingRecipeBook.FindSmeltingRecipeByItem(f.smeltingItem);
                        if (f.recipe) f.recipe.SetResult();
                    }
                    // Any running furnace marks the manager as running, and the coroutine is
                    // started once after every record has been read.
                    smeltingRunning = true;
                }   
            }
        }

        if (smeltingRunning)
        {
            StartSmeltingAfterLoad();
        }
    }
}
