/*
 * Runs the crafting window: a grid of ingredient cells, a result cell and lists of recipe
 * categories. Start gives the crafting manager callbacks for opening the window and repainting
 * cells, and gives each category a click handler that goes through RecipeSelect. When the manager
 * calls OpenWindow with a grid size, only size*size cells are shown and the layout's column count
 * is set to that size. The selected category and index are shared by RecipeSelect, UnlockRecipe
 * and CloseWindow, so the old highlight is cleared before a new one is set.
 */
using UnityEngine.UI;
using UnityEngine;
using VoxelPlay;


public class CraftingGridUI : MonoBehaviour
{
    

    [SerializeField]
    private InventoryCellUI[] cells;
    [SerializeField]
    private InventoryCellUI resultCell;
    public GameObject cellPrefab;
    public Canvas gridCanvas;
    public GridLayoutGroup gridLayout;
    public System.Action resultClicked;
    public CategoryUI[] categories;


    int currentSize = 3;
    CategoryUI selectedCategory;
    int selectedIndex;

    /// <summary>
    /// Wires this window to the crafting manager as SmeltingUI wires the furnace window, so the
    /// manager must exist before Start runs.
    /// </summary>
    private void Start()
    {
        Crafting crafting = InteractablesManager.craftingManager;
        crafting.openCrafting = OpenWindow;
        crafting.updateCell = UpdateCell;
        crafting.updateResultCell = UpdateResultCell;
        resultClicked = crafting.GetResult;
        InitializeCraftingGrid(currentSize);
        foreach (CategoryUI category in categories)
        {
            // The foreach variable is captured separately for each pass, so each category reports
            // itself together with the clicked index.
            category.recipeClicked = index => RecipeSelect(category, index);
            category.AddCells();
            crafting.UpdateCraftingAvailability += category.UpdateLevel;
            // The category's level display is refreshed both when crafting availability changes
            // and when the environment raises NewLevel.
            VoxelPlayEnvironment.instance.NewLevel += category.UpdateLevel;
        }
        // The canvas stays hidden until the manager calls OpenWindow.
        gridCanvas.enabled = false;
    }

    void OpenWindow(int size)
    {
        RedoPlacement(size);
        InteractablesManager.craftingManager.OpenWindow(size);
        foreach (CategoryUI category in categories)
        {
            category.SelectSize(size);
        }
    }

    public void CloseWindow()
    {
        gridCanvas.enabled = false;
        if (selectedCategory)
        {
            selectedCategory.SelectItem(selectedIndex, false);
            selectedCategory = null;
        }
        // -1 is passed in place of a grid size when the window closes.
        InteractablesManager.craftingManager.OpenWindow(-1);
        VoxelPlayEnvironment.instance.player.InventoryOpen(false);
    }

    /// <summary>
    /// Highlights one recipe and hands it to the manager with the state its cell shows.
    /// </summary>
    void RecipeSelect(CategoryUI category, int index)
    {
        if (selectedCategory)
        {
            selectedCategory.SelectItem(selectedIndex, false);
        }
        selectedCategory = category;
        selectedIndex = index;
        category.SelectItem(index, true);
        InteractablesManager.craftingManager.RecipeSelected(category.cellsRecipe[index], category.cells[index].state);
    }

    /// <summary>
    /// Pays for the selected recipe with level points, as the furnace's button does, and shows it
    /// again in its new state.
    /// </summary>
    public void UnlockRecipe()
    {
        if (selectedCategory)
        {
            selectedCategory.cellsRecipe[selectedIndex].UnlockRecipe();
            RecipeSelect(selectedCategory, selectedIndex);
        }
    }

    public void InitializeCraftingGrid(int size)
    {
        // An empty inspector array is replaced by size*size slots. With the starting size of 3
        // that gives 9 cells, and later sizes can only show or hide these cells.
        if(cells == null || cells.Length == 0)
        {
            cells = new InventoryCellUI[size * size];
        }
        for(int i = 0; i <cells.Length; i++)
        {
            

            // Slots already filled in the inspector are kept. Only null slots get a prefab
            // instance under the layout.
            if(cells[i] == null)
            {
                cells[i] = Instantiate(cellPrefab, gridLayout.transform).GetComponent<InventoryCellUI>();
            }
            cells[i].SetIndex(i);
            cells[i].SetDragability(false);
            cells[i].SetClickability(false);
            
        }
        
        // Index -1 keeps the result cell apart from grid cells, which are numbered from 0 up.
        resultCell.SetIndex(-1);
        resultCell.SetDragability(false);
        resultCell.itemSelected += ResultCellCliked;
        
    }


    public void RedoPlacement(int size)
    {
        // For example, size 2 with 9 cells shows cells 0 to 3, hides cells 4 to 8 and sets 2
        // columns. The layout is re-enabled only after the final set of cells is in place.
        gridCanvas.enabled = false;
        gridLayout.enabled = false;
        int length = size * size;
        for(int i = 0; i < cells.Length; i++)
        {
            if(length > i)
            {
                cells[i].gameObject.SetActive(true);
            }
            else
            {
                cells[i].gameObject.SetActive(false);
            }
        }
        
        gridLayout.constraintCount = size;

        gridCanvas.enabled = true;
        gridLayout.enabled = true;
        
    }

    void CellSelected(int index)
    {

    }

    void ResultCellCliked(int index)
    {
        // resultClicked is assigned in Start, so a click that comes before Start does nothing.
        if(resultClicked != null)
        {
            resultClicked();
        }
       
    }

    public void UpdateCell(int index, CellState state, InventoryItem item)
    {
        // An empty slot has no item, so it gets a null icon, but its quantity is still passed on.
        UpdateCell(index, state, item.item != null ? item.item.icon : null, item.quantity);
        
    }

    void UpdateCell(int index, CellState state, Sprite icon = null, int quantity = 0)
    {
        cells[index].ChangeState(state);
        // The third argument is true only when quantity is more than 1.
        cells[index].ChangeItem(icon, quantity, quantity > 1, 1f);
        
    }

    public void UpdateResultCell(CellState state, InventoryItem item)
    {
        
        UpdateResultCell(state, item.item != null ? item.item.icon : null, item.quantity);
    }
    void UpdateResultCell(CellState state, Sprite icon = null, int quantity = 0)
    {
        // Only the Normal state makes the result cell clickable, and a click on it leads to
        // resultClicked.
        resultCell.SetClickability(state == CellState.Normal ? true : false);
        resultCell.ChangeState(state);
        resultCell.ChangeItem(icon, quantity, quantity > 1, 1f);
    }


}
