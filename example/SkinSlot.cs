using UnityEngine;
using UnityEngine.UI;

/// <summary>The Menu scene's skin slot, set up as the skins screen sets up each of its slots.</summary>
public static partial class Host
{
    static partial void BuildSkinSlot(Transform canvas)
    {
        RawImage Raw(string name, Transform parent) => Add<RawImage>(Node(name, parent, 1000, 350));
        Texture2D Texture(string name) => new Texture2D(1, 1) { name = name };

        var slot = Node("SkinSlot", canvas, 1000, 350).AddComponent<SkinSlotUI>();
        slot.backgroundImage = Raw("SkinBackground", slot.transform);
        slot.skinImage = Raw("SkinImage", slot.transform);
        slot.unlockedCheck = Raw("UnlockedCheck", slot.transform);
        slot.skinSelectedCheck = Raw("SkinSelectedCheck", slot.transform);
        slot.skinSelectedCheck.texture = Texture("skin in use");
        slot.adsCost = Node("AdsCost", slot.transform, 1000, 320);
        slot.adCostText = Label("AdCostText", slot.adsCost.transform);
        slot.unselectedLockedBackground = Texture("locked background");
        slot.selectedLockedBackground = Texture("selected locked background");
        slot.unselectedBackground = Texture("background");
        slot.selectedBackground = Texture("selected background");
        slot.unselectedCheck = Texture("check");
        slot.selectedCheck = Texture("selected check");

        slot.Init(Texture("skin"), 2);
        slot.SelectSlot(false);
        slot.SelectSkin(false);
        slot.skinClicked = () => slot.SelectSlot(true);
    }
}
