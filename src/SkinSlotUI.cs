/*
 * Renders one skin slot in a selection grid. Init sets the skin image and locks the slot when it
 * has a positive cost, and SelectSlot swaps the background and check textures by locked and
 * selected state. A click raises skinClicked for the owner to handle, while UnlockSlot and
 * SetNewCost update the cost badge afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VoxelPlay;

public class SkinSlotUI: MonoBehaviour, IPointerClickHandler
{
    public RawImage skinImage;
    public RawImage backgroundImage;

    public RawImage unlockedCheck;

    public RawImage skinSelectedCheck;

    public GameObject adsCost;

    public Text adCostText;

    public Texture2D unselectedLockedBackground;
    public Texture2D selectedLockedBackground;

    public Texture2D unselectedBackground;
    public Texture2D selectedBackground;

    public Texture2D unselectedCheck;
    public Texture2D selectedCheck;

    /// <summary>
    /// Set by Init from the cost and by UnlockSlot; decides which background pair SelectSlot uses.
    /// </summary>
    private bool isLocked;

    public Action skinClicked;

    public void Init(Texture2D skinTexture, int cost)
    {
        skinImage.texture = skinTexture;
        // A cost of zero or less means the skin is free, so the cost badge is hidden and the
        // unlocked check shown. A positive cost locks the slot.
        isLocked = cost > 0;
        if (cost > 0)
        {
            adCostText.text = cost.ToString();
            adsCost.SetActive(true);
            unlockedCheck.enabled = false;
        }
        else
        {
            adsCost.SetActive(false);
            unlockedCheck.enabled = true;
        }
    }

    public void SelectSlot(bool isSelected)
    {
        // Locked slots only change their background; Init hides their unlocked check, so its
        // texture is left alone.
        if (isLocked)
        {
            backgroundImage.texture = isSelected ? selectedLockedBackground : unselectedLockedBackground;
        }
        else
        {
            backgroundImage.texture = isSelected ? selectedBackground : unselectedBackground;
            unlockedCheck.texture = isSelected ? selectedCheck : unselectedCheck;
        }
    }
    //解锁之后进行的操作
    public void UnlockSlot(bool isLocked)
    {
        // The lock flag takes the argument as given, while the badge and check always switch to
        // the unlocked look.
        this.isLocked = isLocked;
        adsCost.SetActive(false);
        unlockedCheck.enabled = true;
    }

    public void SelectSkin(bool isSkinSelected)
    {
        skinSelectedCheck.enabled = isSkinSelected;
    }

    public void SetNewCost(int cost)
    {
        // A positive cost only rewrites the number, and the lock flag is left unchanged in both
        // branches.
        if (cost > 0)
        {
            adCostText.text = cost.ToString();
        }
        else
        {
            adsCost.SetActive(false);
            unlockedCheck.enabled = true;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        skinClicked?.Invoke();
    }
}
