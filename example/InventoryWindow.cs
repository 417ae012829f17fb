using UnityEngine;

/// <summary>
/// The inventory: the hotbar on the HUD with the button that opens the window, and the window
/// with the backpack slots, the chest slots (shown while a chest is open) and the close button.
/// </summary>
public static partial class Host
{
    /// <summary>Room for the largest chest; an open chest shows as many slots as it holds.</summary>
    const int ChestSlots = 18;

    static partial void BuildInventoryWindow(Transform ui)
    {
        var hud = ui.Find("HUD");
        var canvas = NewCanvas("InventoryWindow", ui, false);
        // The window's area reaches down over the hotbar, so a drag onto the hotbar stays inside.
        var area = (RectTransform)Node("InventoryArea", canvas.transform, 600, 270).transform;
        area.sizeDelta = new Vector2(900, 500);
        var window = canvas.gameObject.AddComponent<InventoryUI>();
        window.inventoryCanvas = canvas;
        window.inventoryArea = area;
        var player = controller.player;
        window.cells = new InventoryCellUI[player.inventory.Length];
        for (int i = 0; i < player.quickAccessNum; i++)
            window.cells[i] = Cell("Hotbar" + i, hud, 440 + 80 * i, 50);
        for (int i = player.quickAccessNum; i < window.cells.Length; i++)
        {
            int k = i - player.quickAccessNum;
            window.cells[i] = Cell("Slot" + i, area, 240 + 80 * (k % 10), 280 - 70 * (k / 10));
        }
        var chestPanel = window.chestPanel = Node("ChestSlots", area);
        chestPanel.SetActive(false);
        window.chestCells = new InventoryCellUI[ChestSlots];
        for (int i = 0; i < ChestSlots; i++)
            window.chestCells[i] = Cell("Chest" + i, chestPanel.transform, 240 + 80 * (i % 9), 480 - 70 * (i / 9));

        NewButton("InventoryButton", hud, () =>
        {
            chestPanel.SetActive(false);
            canvas.enabled = true;
            controller.InventoryOpen(true);
        }, 1150, 400);
        NewButton("CloseButton", canvas.transform, () =>
        {
            canvas.enabled = false;
            controller.InventoryOpen(false);
        }, 1080, 500);
    }
}
