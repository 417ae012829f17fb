/*
 * Drives the crafting grid UI from the shared recipe book and the player's inventory.
 * RecipeSelected lays a recipe's ingredients out through updateCell and marks cells the player
 * cannot cover. It remembers the recipe only when it is craftable. GetResult then takes the
 * ingredients from the player, adds the result and clears the grid. size comes from OpenWindow or
 * SetSize, and a negative size clears the grid instead.
 */
using System;
using UnityEngine;
using LitJson;
using VoxelPlay;

public class Crafting : MonoBehaviour
{
    [SerializeField]
    int size;
    public int maxSize = 0;

    public CraftingRecipeBook book;
    public InventoryItem result;
    public Action<int, CellState, InventoryItem> updateCell;
    public Action<CellState, InventoryItem> updateResultCell;
    int index = 0;

    VoxelPlayEnvironment env;
    public IInventory playerInventory;

    #region Action
    public Action<int> openCrafting;
    public Action UpdateCraftingAvailability;
    #endregion

    private void Awake()
    {
        InitializaGrid();
        InteractablesManager.craftingManager = this;
    }

    private void InitializaGrid()
    {
        env = VoxelPlayEnvironment.instance;
        book = env.craftingRecipeBook;
    }

    private void Start()
    {
        playerInventory = env.playerInventory;
    }

    CraftingRecipe currentRecipe;
    private void ClearGrid()
    {
        currentRecipe = null;
        for (int i = 0; i < size * size; i++)
        {
            updateCell?.Invoke(i, CellState.Normal, InventoryItem.Null);
        }
        result = InventoryItem.Null;
        updateResultCell?.Invoke(CellState.Normal, InventoryItem.Null);
    }

    /// <summary>
    /// Does anything only after RecipeSelected stored a craftable recipe, since result is non-empty
    /// only then. Ingredients are removed by their summed totals. Whatever the inventory cannot
    /// hold is dropped as a recoverable voxel at the player: a result of 4 with room for 1 drops 3.
    /// </summary>
    public void GetResult()
    {
        if (!result.IsEmpty())
        {
            int result = 0;
            for (int i = 0; i < currentRecipe.GetIngridientsLength(); i++)
            {
                playerInventory.RemoveItem(currentRecipe.GetID(i), currentRecipe.GetIngridientsQuantity(i));
            }
            result = playerInventory.AddItem(this.result.item, this.result.item.durability, this.result.quantity);
            if (result > 0)
            {
                env.CreateRecoverableVoxel(env.characterController.transform.position, this.result.item, Color.white, quantity: result);
            }

            env.playerLevel.AddExperience(ActionExperience.Craft, 1);

            UpdateCraftingAvailability?.Invoke();

            ClearGrid();
            this.currentRecipe = null;
        }
    }

    public void RecipeSelected(CraftingRecipe recipe, CellState stateCell)
    {
        // Re-selecting the current recipe, still craftable, returns early so the grid is not
        // redrawn; in any other state it is drawn again and its result cleared.
        if (this.currentRecipe != recipe || stateCell != CellState.Normal)
        {
            ClearGrid();
        }
        else
        {
            // Do not update UI, if it is the same recipe
            return;
        }

        bool selectableState = (stateCell == CellState.Normal || stateCell == CellState.NoRes);
        int[] inset = new int[recipe.GetIngridientsLength()];
        for (int i = 0; i < recipe.recipe.Length; i++)
        {
            // A smaller recipe is mapped onto the grid row by row. With recipe.size 2 in a 3-wide
            // grid, recipe cell 3 (row 1, column 1) goes to 1*3+1 = 4.
            int index = (recipe.size == size ? i : i / recipe.size * size + i % recipe.size);
            if (recipe.recipe[i] != -1)
            {
                ItemDefinition itemDef = recipe.GetItem(recipe.recipe[i]);
                // inset adds up how much of each ingredient the cells so far need, so availability
                // is checked against the running total rather than one cell's amount.
                inset[recipe.recipe[i]] += recipe.quantityIngridients[i];
                // In Normal state every cell stays Normal. In NoRes a cell becomes Normal if the
                // player holds the running total, and otherwise keeps NoRes; any other state is
                // applied unchanged.
                var state = ((stateCell == CellState.Normal ? true : (selectableState && playerInventory.CheckIfAvailable(itemDef, inset[recipe.recipe[i]]))) ? CellState.Normal : stateCell);
                updateCell?.Invoke(index, state, new InventoryItem(itemDef, recipe.quantityIngridients[i]));
            }
        }
        result = recipe.GetResultItem();

        if(!result.IsEmpty())
        {
            updateResultCell?.Invoke(stateCell, result);
        }

        if (stateCell == CellState.Normal)
        {
            this.currentRecipe = recipe;
        }
        else
        {
            this.result = InventoryItem.Null;
        }

    }

    public void OpenCraftingWindow(int size)
    {
        openCrafting?.Invoke(size);
    }

    public void OpenWindow(int size)
    {
        if(size < 0)
        {
            ClearGrid();
            return;
        }
        SetSize(size);
    }

    public void SetSize(int value)
    {
        size = value;
    }
}
