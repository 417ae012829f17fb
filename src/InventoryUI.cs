using UnityEngine;
using VoxelPlay;

/// <summary>
/// The player's slots (hotbar first, one per inventory cell) and the chest slots, kept current from
/// the player and the chest manager. Start wires them, so both must exist by then. Opening a chest
/// opens the window with as many chest slots as the chest holds.
/// </summary>
public class InventoryUI : MonoBehaviour
{
    public Canvas inventoryCanvas;

    public RectTransform inventoryArea;

    public InventoryCellUI[] cells;

    public GameObject chestPanel;

    public InventoryCellUI[] chestCells;

    private void Start()
    {
        FPController controller = VoxelPlayEnvironment.instance.player;
        Player player = controller.player;
        ChestManager chestManager = player.chestManager;
        player.QuickInventoryChanged += (item, index) => ShowItem(cells[index], item);
        player.InventoryChanged += (item, index) => ShowItem(cells[index], item);
        player.InventoryItemSelected += SelectCell;
        chestManager.InventoryChanged += (item, index) => ShowItem(chestCells[index], item);
        chestManager.OpenChestInventory += OpenChest;
        for (int i = 0; i < cells.Length + chestCells.Length; i++)
        {
            // Chest slots take the indices from the chest manager's offset on.
            InventoryCellUI cell = i < cells.Length ? cells[i] : chestCells[i - cells.Length];
            cell.SetIndex(i < cells.Length ? i : chestManager.offset + i - cells.Length);
            cell.controller = controller;
            cell.inventoryArea = inventoryArea;
            if (i < player.quickAccessNum)
            {
                cell.itemSelected += player.ChangeQuickAccessIndex;
            }
        }
    }

    private void SelectCell(int index, bool selected)
    {
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i].selection.enabled = selected && i == index;
        }
    }

    private void OpenChest(Chest chest)
    {
        chestPanel.SetActive(true);
        for (int i = 0; i < chestCells.Length; i++)
        {
            chestCells[i].gameObject.SetActive(i < chest.size);
            if (i < chest.size)
            {
                ShowItem(chestCells[i], chest.GetItem(i));
            }
        }
        inventoryCanvas.enabled = true;
    }

    /// <summary>
    /// Stacks show their count; the bar shows what is left of a wearing item's durability.
    /// </summary>
    private static void ShowItem(InventoryCellUI cell, InventoryItem item)
    {
        if (item.IsEmpty())
        {
            cell.ChangeItem(null, 0, false, 1);
            return;
        }
        cell.ChangeItem(item.item.icon, item.quantity, item.item.maxQuantity > 1,
            item.durability > 0 && item.item.durability > 0 ? (float)item.durability / item.item.durability : 1);
    }
}
