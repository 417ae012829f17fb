using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The furnace window's list of the player's burnable cells. A click reports the cell's place in
/// that list through cellClicked.
/// </summary>
public class FuelInventoryUI : MonoBehaviour
{
    public GameObject cellPrefab;
    public Action<int> cellClicked;

    InventoryCellUI[] cells;
    List<InventoryCell> fuel;

    /// <summary>
    /// Makes size cells under this object; SetCells shows as many as there are fuel cells.
    /// </summary>
    public void Init(int size)
    {
        cells = new InventoryCellUI[size];
        for (int i = 0; i < size; i++)
        {
            cells[i] = InventoryCellUI.Create(cellPrefab, transform, name, i, index => cellClicked?.Invoke(index));
            cells[i].gameObject.SetActive(false);
        }
    }

    public void SetCells(List<InventoryCell> fuel)
    {
        this.fuel = fuel;
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i].gameObject.SetActive(i < fuel.Count);
            if (i < fuel.Count)
            {
                CellChanged(i, fuel[i].quantity);
            }
        }
    }

    /// <summary>
    /// A cell used up shows empty.
    /// </summary>
    public void CellChanged(int index, int quantity)
    {
        cells[index].ChangeItem(quantity > 0 ? fuel[index].item.icon : null, quantity, true, 1);
    }
}
