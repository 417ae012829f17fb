/*
 * Presents a furnace window and wires it to the shared Smelting manager in both directions. Start
 * hands the manager callbacks for opening, button state, cell contents, progress bars and result
 * text, and routes the window's clicks back to manager methods. The fuel, input and result cells
 * report clicks by fixed index, recipe picks come from the category list, and fuel picks come from
 * a separate inventory panel. recipeIndex keeps the highlighted recipe between RecipeSelect and
 * CloseWindow so the previous highlight can be cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VoxelPlay;


public class SmeltingUI : MonoBehaviour
{
    public Canvas smeltingCanvas;

    public InventoryCellUI fuelCell;

    public InventoryCellUI itemCell;

    public InventoryCellUI resultCell;

    public Image smeltingProgress;

    public Image fuelProgress;

    /// <summary>
    /// -1 means no recipe is highlighted; RecipeSelect and CloseWindow both test for it before
    /// clearing a highlight.
    /// </summary>
    private int recipeIndex = -1;

    /// <summary>
    /// Filled by Init from the player inventory; their sum sizes the fuel panel.
    /// </summary>
    private int quickNum;

    private int inventoryNum;
    
    public InventoryCellUI cellPrefab;

    public Action<CraftingRecipe, CellState> recipeClicked;

    public Action<int> fuelCellClicked;

    public Action<int> cellClicked;

    public CategoryUI category;

    public FuelInventoryUI fuelUI;

    public Action FurnaceClosed;

    [SerializeField]
    public UnityEvent OnOpenEvent;

    [SerializeField]
    public UnityEvent OnCloseEvent;

    public Action SmeltingButtonClicked;

    public Text resultText;

    public ButtonUI buttonUI;

    public ConditionUI conditionUI;

    private void Start()
    {
        Smelting smelting = InteractablesManager.smeltingManager;
        category.recipeClicked = RecipeSelect;
        // Uses += so closing the window also runs the manager's close, after the UI events in
        // CloseWindow.
        FurnaceClosed += smelting.CloseWindow;
        cellClicked = smelting.CellClicked;
        recipeClicked = smelting.RecipeSelected;
        fuelCellClicked = smelting.AddFuel;
        SmeltingButtonClicked = smelting.SmeltingButtonClicked;
        smelting.FurnaceOpen = OpenWindow;
        smelting.SetButton = UpdateButton;
        // Added after UpdateButton so both run: a Locked or default state also resets the
        // condition panel.
        smelting.SetButton += (CellState state) =>
        {
            if (state == CellState.Locked || state == default(CellState))
            {
                conditionUI.SetState();
            }
        };
        smelting.smeltingItemUpdate = ChangeItem;
        smelting.fuelUpdate = UpdateFuel;
        smelting.fuelCellUpdate = FuelCellUpdate;
        smelting.smeltingTimeUpdate = UpdateSmeltingProgress;
        smelting.smeltingResult = UpdateResult;
        smelting.fuelLeftUpdate = UpdateFuelProgress;
        smelting.changeText = ChangeResultText;
        // Init hides the canvas and sets up the cells once the callbacks above are in place.
        Init();
    }

    public void Init()
    {
        VoxelPlayEnvironment.instance.NewLevel += category.UpdateLevel;

        smeltingCanvas.enabled = false;

        // Indices 0, 1 and 2 identify the fuel, input and result cells to the manager's
        // CellClicked, all through the same handler.
        fuelCell.SetIndex(0);
        fuelCell.itemSelected += CellClicked;

        itemCell.SetIndex(1);
        itemCell.itemSelected += CellClicked;

        resultCell.SetIndex(2);
        resultCell.itemSelected += CellClicked;

        if (category)
        {
            category.AddCells();
        }
        // The fuel panel gets one slot per quick-bar and inventory slot, e.g. 9 + 27 gives 36.
        VoxelPlayEnvironment.instance.playerInventory.GetInventoryNum(out quickNum, out inventoryNum);
        //初始化燃料界面
        if (fuelUI)
        {
            fuelUI.Init(quickNum + inventoryNum);
            fuelUI.cellClicked += FuelCellClicked;
        }
    }

    private void CellClicked(int index)
    {
        cellClicked?.Invoke(index);
    }

    private void UpdateFuel(ItemDefinition item, int quantity)
    {
        UpdateCell(fuelCell, item, quantity);
    }
    
    public void UpdateItem(ItemDefinition item, int quantity)
    {
        UpdateCell(itemCell, item, quantity);
    }

    private void UpdateResult(ItemDefinition item, int quantity)
    {
        UpdateCell(resultCell, item, quantity);
    }

    private void UpdateCell(InventoryCellUI cell, ItemDefinition item, int quantity)
    {
        // A null item clears the cell with no icon and a count of zero.
        if (item == null)
        {
            cell.ChangeItem(null, 0, true, 1);
        }
        else
        {
            cell.ChangeItem(item.icon, quantity, true, 1);
        }
    }

    public void UpdateFuelProgress(float progress)
    {
        fuelProgress.fillAmount = progress;
    }

    public void UpdateSmeltingProgress(float progress)
    {
        smeltingProgress.fillAmount = progress;
    }

    public void UpdateButton(CellState state)
    {
        buttonUI.SetState(state);
        // Only the Normal state makes the button clickable here, while RecipeSelect also allows
        // Upgradeable.
        buttonUI.SetClickability(state==CellState.Normal);
    }

    public void OpenWindow(List<InventoryCell> inventoryItems)
    {
        category.DisableCategory();
        category.SelectSize();
        category.EnableCategory();
        fuelUI.SetCells(inventoryItems);
        OnOpenEvent?.Invoke();
        smeltingCanvas.enabled = true;
    }

    public void FuelCellClicked(int index)
    {
        fuelCellClicked?.Invoke(index);
    }

    public void FuelCellUpdate(int index, int quantity)
    {
        fuelUI.CellChanged(index, quantity);
    }

    public void ChangeItem(ItemDefinition item, int quantity, CellState state)
    {
        itemCell.ChangeState(state);
        UpdateCell(itemCell, item, quantity);
    }
    //当窗体关闭
    public void CloseWindow()
    {
        smeltingCanvas.enabled = false;
        OnCloseEvent?.Invoke();
        FurnaceClosed?.Invoke();
        // A highlighted recipe is unhighlighted and forgotten so the next open starts with no
        // selection; button, condition panel and result text are reset too.
        if (recipeIndex != -1)
        {
            category.SelectItem(recipeIndex, false);
            recipeIndex = -1;
        }
        buttonUI.SetState();
        conditionUI.SetState();
        resultText.enabled = false;
    }

    public void StartSmelt()
    {
        SmeltingButtonClicked?.Invoke();
    }

    private void ChangeResultText(string result)
    {
        // An empty string hides the result text instead of showing a blank label.
        if (result != string.Empty)
        {
            resultText.text = result;
            resultText.enabled = true;
        }
        else
        {
            resultText.enabled = false;
        }
    }

    public void RecipeSelect(int index)
    {
        // The old highlight is cleared before the new index is stored, so only one recipe is
        // highlighted at a time.
        if (recipeIndex != -1)
        {
            category.SelectItem(recipeIndex, false);
        }

        recipeIndex = index;
        category.SelectItem(recipeIndex, true);

        // index must be a valid position in both cellsRecipe and cells, which are read in
        // parallel.
        resultText.text = category.cellsRecipe[recipeIndex].result.title;
        resultText.enabled = true;
        buttonUI.SetClickability(category.cells[recipeIndex].state == CellState.Upgradeable || category.cells[recipeIndex].state == CellState.Normal);
        buttonUI.SetState(category.cells[recipeIndex].state); 
        conditionUI.SetState(category.cells[recipeIndex].state, category.cellsRecipe[recipeIndex].level,
            category.cellsRecipe[recipeIndex].cost);

        // The manager is told last, after the button and condition panel already show the chosen
        // recipe's state.
        recipeClicked?.Invoke(category.cellsRecipe[recipeIndex], category.cells[recipeIndex].state);
    }
}
