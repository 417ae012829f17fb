using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The furnace window as the World scene holds it: fuel, input and result slots, the two progress
/// bars, the smelting recipes, the player's fuel, the start button with its condition and the
/// close button.
/// </summary>
public static partial class Host
{
    static partial void BuildFurnaceWindow(Transform ui)
    {
        var canvas = NewCanvas("FurnaceWindow", ui, false);
        var w = canvas.transform;
        var furnace = canvas.gameObject.AddComponent<SmeltingUI>();
        furnace.smeltingCanvas = canvas;
        furnace.itemCell = Cell("FurnaceInput", w, 300, 400);
        furnace.fuelCell = Cell("FurnaceFuel", w, 300, 250);
        furnace.resultCell = Cell("FurnaceResult", w, 450, 325);
        furnace.smeltingProgress = Picture("SmeltingProgress", w, 0, 375, 325);
        furnace.fuelProgress = Picture("FuelProgress", w, 0, 300, 325);
        furnace.category = Add<CategoryUI>(Node("Smelting", w, 800, 420), c =>
        {
            c.category = Category.Smelting;
            c.cellPrefab = CellPrefab.gameObject;
        });
        furnace.fuelUI = Add<FuelInventoryUI>(Node("Fuel", w, 800, 200), f => f.cellPrefab = CellPrefab.gameObject);
        furnace.resultText = Label("ResultText", w, "", 450, 400);
        furnace.conditionUI = Add<ConditionUI>(Node("Condition", w, 450, 200), c => c.text = Label("ConditionText", c.transform));
        var start = NewButton("StartButton", w, furnace.StartSmelt, 450, 150);
        furnace.buttonUI = Add<ButtonUI>(start.gameObject, b =>
        {
            b.button = start;
            b.text = Label("StartText", start.transform);
            b.stateTexts = new[] { "Start", "No resources", "Unlock", "Locked" };
        });
        furnace.OnCloseEvent = new UnityEvent();
        furnace.OnCloseEvent.AddListener(() => controller.InventoryOpen(false));
        NewButton("FurnaceCloseButton", w, furnace.CloseWindow, 1150, 500);
    }
}
