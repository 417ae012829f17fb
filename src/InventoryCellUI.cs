using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot on screen: icon, count and durability bar. A click reports the slot index through
/// itemSelected while the slot is clickable.
/// </summary>
public class InventoryCellUI : MonoBehaviour, IPointerClickHandler
{
    public Image icon;
    public Text quantityText;
    public Image durabilityBar;
    public Image selection;

    [NonSerialized] public CellState state;
    public Action<int> itemSelected;

    int index;
    bool clickable = true;
    bool dragable = true;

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
}
