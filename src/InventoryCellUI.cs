using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot on screen: icon, count and durability bar. A click reports the slot index through
/// itemSelected while the slot is clickable. A slot handed the controller (the inventory window's)
/// names its item when pressed and can be dragged; indices from ChestManager.offset on are chest
/// slots.
/// </summary>
public class InventoryCellUI : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler,
    IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image icon;
    public Text quantityText;
    public Image durabilityBar;
    public Image selection;

    [NonSerialized] public CellState state;
    public Action<int> itemSelected;
    [NonSerialized] public FPController controller;
    /// <summary>
    /// Releasing a drag outside this area throws the item away.
    /// </summary>
    [NonSerialized] public RectTransform inventoryArea;

    int index;
    bool clickable = true;
    bool dragable = true;
    bool dragging;

    bool IsChest
    {
        get { return index >= InteractablesManager.chestManager.offset; }
    }

    int Slot
    {
        get { return IsChest ? index - InteractablesManager.chestManager.offset : index; }
    }

    /// <summary>
    /// A list cell: a copy of the prefab under parent, named after the list and its index, that
    /// cannot be dragged and reports its clicks.
    /// </summary>
    public static InventoryCellUI Create(GameObject prefab, Transform parent, string name, int index, Action<int> clicked)
    {
        InventoryCellUI cell = Instantiate(prefab, parent).GetComponent<InventoryCellUI>();
        cell.name = name + index;
        cell.SetIndex(index);
        cell.SetDragability(false);
        cell.itemSelected += clicked;
        return cell;
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    public void SetClickability(bool clickable)
    {
        this.clickable = clickable;
    }

    public void SetDragability(bool dragable)
    {
        this.dragable = dragable;
    }

    /// <summary>
    /// Only the Normal state shows the icon in full colour.
    /// </summary>
    public void ChangeState(CellState state)
    {
        this.state = state;
        icon.color = state == CellState.Normal ? Color.white : Color.gray;
    }

    /// <summary>
    /// A null icon empties the slot. The bar shows only below full durability (1).
    /// </summary>
    public void ChangeItem(Sprite sprite, int quantity, bool showQuantity, float durability)
    {
        icon.sprite = sprite;
        icon.enabled = sprite != null;
        quantityText.text = showQuantity && sprite != null ? quantity.ToString() : string.Empty;
        durabilityBar.fillAmount = durability;
        durabilityBar.enabled = sprite != null && durability < 1f;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickable)
        {
            itemSelected?.Invoke(index);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (controller) controller.ShowItemName(IsChest, Slot);
    }

    /// <summary>
    /// An empty slot is not dragged.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = controller && dragable && icon.enabled;
        if (dragging) controller.DragItem(IsChest, Slot);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            controller.PointerOutsideInventory(!inventoryArea.rect.Contains(eventData.position - (Vector2)inventoryArea.position));
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            dragging = false;
            controller.SwitchItems();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (controller) controller.OverItem(IsChest, Slot);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (controller) controller.OutItem(IsChest, Slot);
    }
}
