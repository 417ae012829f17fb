using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scenes' UI, built the way a scene holds it: named RectTransforms placed in screen pixels,
/// with the components and listeners an inspector would set.
/// </summary>
public static partial class Host
{
    static Texture2D blank;
    static Texture2D Blank => blank ? blank : blank = new Texture2D(1, 1) { name = "blank" };

    /// <summary>A blank placeholder sprite standing in for the art.</summary>
    public static Sprite Art(string name)
    {
        var sprite = Sprite.Create(Blank, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static GameObject Node(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static Canvas NewCanvas(string name, Transform parent, bool enabled = true)
    {
        var canvas = Add<Canvas>(Node(name, parent));
        canvas.enabled = enabled;
        return canvas;
    }

    public static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0) =>
        Add<Text>(Node(name, parent, x, y), t => t.text = text);

    public static Image Picture(string name, Transform parent, float fill = 1, float x = 0, float y = 0) =>
        Add<Image>(Node(name, parent, x, y), i => i.fillAmount = fill);

    public static Button NewButton(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0)
    {
        var b = Add<Button>(Node(name, parent, x, y));
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A slot: icon, quantity, durability bar and selection frame.</summary>
    public static InventoryCellUI Cell(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = Node(name, parent, x, y);
        var cell = go.AddComponent<InventoryCellUI>();
        cell.icon = Picture("Icon", go.transform);
        cell.icon.enabled = false;
        cell.quantityText = Label("Quantity", go.transform);
        cell.durabilityBar = Picture("Durability", go.transform);
        cell.durabilityBar.enabled = false;
        cell.selection = Picture("Selection", go.transform);
        cell.selection.enabled = false;
        return cell;
    }
}
