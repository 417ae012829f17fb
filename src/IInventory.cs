using System.Collections.Generic;
using UnityEngine;
using VoxelPlay;

/// <summary>
/// Items are added and checked by ItemDefinition but counted and removed by string id.
/// </summary>
public interface IInventory
{
    //Add an item
    int AddItem(ItemDefinition item, int durability, int quantity);
    
    //Add an item
    void AddItemCount(string id, int quantity);
    
    //Remove an item
    void RemoveItem(string item, int quantity = 1);
    
    //Save the inventory
    void Save(string path);
    
    //Load the inventory
    void Load(string path);
    
    //Delete the inventory
    void Delete(string path);
    
    //If the item is available
    bool CheckIfAvailable(ItemDefinition item, int quantity);
    
    //Get the inventory
    List<InventoryItem> GetAllInventory();
    
    //Get the inventory quick + inventory
    void GetInventoryNum(out int quick, out int inventory);
    
    //Get the fuel
    List<InventoryCell> GetFuel();

    //Get the item in a spot
    InventoryItem GetItem(int index);

    //If can craft
    bool CheckIfCanCraft(CraftingRecipe recipe);

    //If the item is in hand
    bool CheckHand(ItemDefinition item);
}
