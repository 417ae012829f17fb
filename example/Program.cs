/*
 * Drives the game from text commands: Main reads standard input one line at a time, and Execute
 * turns each line into simulated pointer events, key presses or engine frames. Pointer commands
 * find a visible object by name, then call Unity's handler interfaces up its parents the way the
 * event system would, with frames stepped between phases. Show renders a text snapshot of the
 * enabled canvases, the mobs and the player, so a command script yields a readable transcript.
 * Start resets the shared static state, so it can be called again for a fresh run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelPlay;
using Object = UnityEngine.Object;

/// <summary>
/// The host: it does Unity's part. It registers the Menu (0) and World (1) scenes, starts at the
/// menu and plays one command a line: wait, tap, hold, drag, drop, type, key, show.
/// </summary>
public static partial class Host
{
    /// <summary>
    /// Set by the Application.quitting handler; Main stops reading once it is true.
    /// </summary>
    public static bool quit;

    public static void Main(string[] args)
    {
        // Without an argument, data goes to a data folder under the current directory.
        Start(args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "data"));
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped silently. Every other line is
            // echoed with "> ", so each command appears above its output.
            if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            Execute(line);
        }
    }

    /// <summary>Sets the data folder and the screen, registers the scenes and opens the menu.</summary>
    public static void Start(string dataPath)
    {
        Application.persistentDataPath = dataPath;
        Directory.CreateDirectory(dataPath);
        Screen.SetResolution(1200, 540, true);
        Screen.dpi = 400;
        Time.timeScale = 1;
        // Fixed seed, so random choices repeat from run to run.
        UnityEngine.Random.InitState(0);
        quit = false;
        // Removing before adding keeps a single Quit subscription when Start runs more than once.
        Application.quitting -= Quit;
        Application.quitting += Quit;
        // Unloads the current scene. Clearing world and the dictionaries makes BuildContent's
        // guard fail, so all assets are built afresh.
        EngineLoop.UnloadScene(true);
        world = null;
        items.Clear();
        voxels.Clear();
        SceneManager.Register(0, "Menu", BuildMenu);
        SceneManager.Register(1, "World", BuildWorld);
        SceneManager.LoadScene(0);
        // One frame lets the menu's components start before the first command.
        EngineLoop.Frame();
    }

    static void Quit()
    {
        Console.WriteLine("Application.Quit");
        quit = true;
    }

    public static void Execute(string line)
    {
        // Splitting drops empty entries, so repeated spaces are harmless. p[0] must exist, which
        // Main ensures by skipping blank lines; a missing argument throws.
        var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Numbers are parsed with the invariant culture, so "0.5" reads the same in every locale.
        float F(int i) => float.Parse(p[i], System.Globalization.CultureInfo.InvariantCulture);
        switch (p[0])
        {
            case "wait": EngineLoop.Run(F(1)); break;
            case "tap": Tap(p[1]); break;
            case "hold": Hold(p[1], F(2)); break;
            case "drag": Drag(p[1], new Vector2(F(2), F(3)), F(4)); break;
            case "drop": Drop(p[1], p[2]); break;
            // The rest of the line is rejoined with single spaces, e.g. "type NameField my  world"
            // sets "my world". Nothing happens if the object is missing or has no InputField.
            case "type": if (Find(p[1])?.GetComponent<InputField>() is InputField field) field.text = string.Join(" ", p.Skip(2)); break;
            // The name must be a KeyCode member or Enum.Parse throws; one frame then lets the game
            // read the key.
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1])); EngineLoop.Frame(); break;
            case "show": Console.Write(Show()); break;
            default: Console.WriteLine("unknown command: " + p[0]); break;
        }
    }

    /// <summary>The active UI object of that name (a later one wins, as windows open on top).</summary>
    public static GameObject Find(string name)
    {
        // FindObjectsOfType returns only active objects, and Visible also drops those under a
        // disabled canvas. When none matches, the message is printed and null is returned.
        var go = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == name && Visible(g));
        if (!go) Console.WriteLine("no object named " + name);
        return go;
    }

    /// <summary>Objects under a disabled canvas are not on screen.</summary>
    static bool Visible(GameObject g)
    {
        // Checks the object and every ancestor. A disabled Canvas anywhere above hides it; an
        // object with no canvas at all counts as visible.
        for (var t = g.transform; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() is Canvas c && !c.enabled) return false;
        return true;
    }

    /// <summary>
    /// The object's world position is used directly as its screen point.
    /// </summary>
    static Vector2 ScreenPoint(GameObject go) => go.transform.position;

    /// <summary>Runs the handler of the first object up from go that has one, as Unity's event system does.</summary>
    static void Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
    {
        // A null go sends nothing. Disabled behaviours are ignored, while handlers that are not
        // Behaviours always count. The first level with any handler gets the call on all of them
        // and the walk stops, so parents above never see it.
        for (var t = go ? go.transform : null; t != null; t = t.parent)
        {
            var handlers = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            if (handlers.Count == 0) continue;
            foreach (var h in handlers) call(h, data);
            return;
        }
    }

    /// <summary>
    /// Press and current position both start at the object's point.
    /// </summary>
    static PointerEventData Pointer(GameObject go) =>
        new PointerEventData(EventSystem.current) { position = ScreenPoint(go), pressPosition = ScreenPoint(go) };

    public static void Tap(string name)
    {
        var go = Find(name);
        if (!go) return;
        var data = Pointer(go);
        // Down, one frame, then up and click together, then a frame for the click's effects.
        Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
        EngineLoop.Frame();
        Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        Send<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d));
        EngineLoop.Frame();
    }

    public static void Hold(string name, float seconds)
    {
        var go = Find(name);
        if (!go) return;
        var data = Pointer(go);
        Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
        // The press lasts seconds of engine time between down and up. No click is sent.
        EngineLoop.Run(seconds);
        Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        EngineLoop.Frame();
    }

    public static void Drag(string name, Vector2 by, float seconds)
    {
        var go = Find(name);
        if (!go) return;
        var data = Pointer(go);
        // At least one frame. For example, seconds 1 with a FrameTime of 0.25 gives 4 frames, and
        // by (100,0) then moves the pointer 25 units per frame.
        int frames = Math.Max(1, Mathf.CeilToInt(seconds / EngineLoop.FrameTime));
        Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
        Send<IBeginDragHandler>(go, data, (h, d) => h.OnBeginDrag(d));
        for (int i = 0; i < frames; i++)
        {
            data.delta = by / frames;
            data.position += data.delta;
            // Drag events always go to the pressed object's chain, never to whatever lies under
            // the moved pointer.
            Send<IDragHandler>(go, data, (h, d) => h.OnDrag(d));
            EngineLoop.Frame();
        }
        // Zeroed so the end event reports no further movement.
        data.delta = Vector2.zero;
        Send<IEndDragHandler>(go, data, (h, d) => h.OnEndDrag(d));
        Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        EngineLoop.Frame();
    }

    /// <summary>Drags FROM over TO (entering it and its parents) and releases it there.</summary>
    public static void Drop(string from, string to)
    {
        var go = Find(from);
        // "-" drops nowhere: the pointer ends at (-1,-1), off the screen, and no target gets enter
        // or drop.
        var target = to == "-" ? null : Find(to);
        // A missing source, or a named target that is not found, cancels the drop before any event
        // is sent.
        if (!go || (to != "-" && !target)) return;
        var data = Pointer(go);
        // pointerDrag names the dragged object so drop handlers on the target can find it.
        data.pointerDrag = go;
        Send<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
        Send<IBeginDragHandler>(go, data, (h, d) => h.OnBeginDrag(d));
        EngineLoop.Frame();
        // The pointer leaves the source before it moves.
        Send<IPointerExitHandler>(go, data, (h, d) => h.OnPointerExit(d));
        data.position = target ? ScreenPoint(target) : new Vector2(-1, -1);
        // The whole jump from press point to target arrives as one drag event.
        data.delta = data.position - data.pressPosition;
        Send<IDragHandler>(go, data, (h, d) => h.OnDrag(d));
        if (target)
        {
            Send<IPointerEnterHandler>(target, data, (h, d) => h.OnPointerEnter(d));
            Send<IDropHandler>(target, data, (h, d) => h.OnDrop(d));
        }
        EngineLoop.Frame();
        Send<IEndDragHandler>(go, data, (h, d) => h.OnEndDrag(d));
        Send<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d));
        EngineLoop.Frame();
    }

    /// <summary>What the screen shows: each enabled canvas with its texts, pictures and cells, the player and the world's moving parts.</summary>
    public static string Show()
    {
        var s = new StringBuilder();
        // Each object under an enabled canvas gets at most one line, chosen in order: control,
        // inventory cell, text, partly filled image, raw image.
        foreach (var canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.enabled))
        {
            s.AppendLine($"[{canvas.name}]");
            // Skip(1) drops the canvas itself, which GetComponentsInChildren returns first.
            foreach (var g in canvas.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Skip(1))
            {
                var text = g.GetComponent<Text>();
                var cell = g.GetComponent<InventoryCellUI>();
                var image = g.GetComponent<Image>();
                // Sliders add their value to two decimals, toggles add on or off, and
                // non-interactable controls are marked.
                if (g.GetComponent<Selectable>() is Selectable control)
                    s.AppendLine($"  {g.name}" + (control is Slider slider ? $": {slider.value:0.00}" : control is Toggle toggle ? $": {(toggle.isOn ? "on" : "off")}" : "") +
                                 (control.interactable ? "" : " (not clickable)"));
                else if (cell)
                    s.AppendLine($"  {g.name}: {(cell.icon.enabled && cell.icon.sprite ? cell.icon.sprite.name : "-")} {cell.quantityText.text}" +
                                 $"{(cell.durabilityBar.enabled ? $" durability {cell.durabilityBar.fillAmount:0.00}" : "")}" +
                                 $"{(cell.state != CellState.Normal ? " " + cell.state : "")}{(cell.selection && cell.selection.enabled ? " selected" : "")}");
                else if (text && text.enabled && text.text.Length > 0 && !g.GetComponentInParent<InventoryCellUI>())
                    s.AppendLine($"  {g.name}: {text.text}");
                else if (image && image.enabled && image.fillAmount < 1 && !g.GetComponentInParent<InventoryCellUI>())
                    s.AppendLine($"  {g.name}: {image.fillAmount:0.00}");
                else if (g.GetComponent<RawImage>() is RawImage picture && picture.enabled && picture.texture)
                    s.AppendLine($"  {g.name}: {picture.texture.name}");
            }
        }
        ShowMobs(s);
        var env = VoxelPlayEnvironment.instance;
        if (env && env.player)
        {
            var t = env.player.transform;
            var cam = env.player.camera.transform;
            // Yaw comes from the body's rotation and pitch from the camera's local x angle.
            s.AppendLine($"player at {t.position} yaw {t.eulerAngles.y:0.0} pitch {cam.localEulerAngles.x:0.0} health {env.player.player.GetHealth()}" +
                         $" level {env.level} exp {env.experience} points {env.levelPoints} time {env.currentTime:0.0}h");
            var aim = env.highlightedVoxel;
            var voxel = env.GetVoxel(aim.voxelCenter, false);
            // Aim is reported only when the highlighted voxel belongs to a chunk; an empty voxel
            // prints as nothing.
            if (aim.chunk) s.AppendLine($"aim {(voxel.isEmpty ? "nothing" : voxel.type.name)} at {aim.voxelCenter} rotation {voxel.rotation}");
            foreach (var pickup in Object.FindObjectsOfType<RecoverableVoxel>())
                s.AppendLine($"pickup {pickup.item.name} x{pickup.quantity} at {pickup.transform.position}");
        }
        ShowScenery(s);
        return s.ToString();
    }
}
