// The host: plays the engine's part. It starts the scene's bootstrap, runs frames at 30 a second
// of game time, turns typed commands into clicks, taps, drags and text input, and prints the
// screen as text. Commands, one a line: click NAME, toggle NAME, type NAME TEXT, tap X Y [2],
// tap NAME [2], drag NAME DX DY, pinch NAME FACTOR, wait SECONDS, show, quit. A NAME may be a
// path such as LevelCard2/Btn_State3; 2 makes a tap a double tap. A click or drag does not reach
// an object that a raycast filter drawn above it (a guide mask) covers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Fixed game time per frame: Engine.Step always gets this step rather than wall-clock time, so
    /// "wait 1" runs round(1 / (1/30)) = 30 frames.
    /// </summary>
    const float Frame = 1f / 30;

    public static void Main()
    {
        // GetCultureInfo returns a read-only culture, so it is cloned before its time pattern is
        // changed.
        var culture = (CultureInfo)CultureInfo.GetCultureInfo("zh-CN").Clone();
        // The long time pattern then shows hours without a leading zero, e.g. 9:05:07.
        culture.DateTimeFormat.LongTimePattern = "H:mm:ss";
        // Setting DefaultThreadCurrentCulture as well gives threads started later the same
        // culture.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = culture;
        // UTF-8 output lets non-ASCII text, such as Chinese UI strings and log lines, print
        // intact.
        Console.OutputEncoding = System.Text.Encoding.UTF8;

        // Adding the bootstrap is the whole start-up. No frame runs until a command asks for one,
        // so an opening "show" sees the state the first status left before any Update.
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed.
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // The line is split into at most three parts, so the text of "type Field hello world"
            // keeps its space: ["type", "Field", "hello world"]. Any exception, including a bad
            // number or a missing argument, prints "! " and the session goes on.
            try { Run(line.Split(' ', 3)); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
    }

    /// <summary>
    /// A count of zero or less runs no frame.
    /// </summary>
    static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Step(Frame); }

    static void Run(string[] args)
    {
        switch (args[0])
        {
            // Seconds are turned into whole frames, rounded: "wait 0.5" gives 15 frames, and "wait
            // 0.01" gives round(0.3) = 0 frames.
            case "wait": Frames((int)Math.Round(float.Parse(args[1], CultureInfo.InvariantCulture) / Frame)); break;
            case "show": Show(); break;
            case "click":
                // Find has already refused an inactive object, one under a CanvasGroup that blocks
                // no raycasts, and one that is covered. The listeners are then called directly,
                // and one frame lets their effects run.
                var button = Find(args[1]).GetComponent<Button>() ?? throw new Exception(args[1] + " is no button");
                button.onClick.Invoke();
                Frames(1);
                break;
            case "toggle":
                var toggle = Find(args[1]).GetComponent<Toggle>();
                // The toggle is flipped through its isOn property, followed by one frame.
                toggle.isOn = !toggle.isOn;
                Frames(1);
                break;
            case "type":
                // With no text after the name, the field is set to the empty string.
                Find(args[1]).GetComponent<InputField>().text = args.Length > 2 ? args[2] : "";
                Frames(1);
                break;
            case "tap":
                // The split into three parts left "Y 2" together, so the rest is split again. "tap
                // 100 200 2" gives args ["tap", "100", "200 2"] and rest ["100", "200", "2"].
                var rest = args.Skip(1).SelectMany(a => a.Split(' ')).ToArray();
                // A first word that parses as a number is read as X, so an object whose name is a
                // number cannot be tapped by name.
                bool numeric = float.TryParse(rest[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x);
                // A named target is tapped at its transform position. FindAny is used here, not
                // Find, so no reachability check is made before the touch is sent.
                Vector2 point = numeric ? new Vector2(x, float.Parse(rest[1], CultureInfo.InvariantCulture)) : (Vector2)FindAny(rest[0]).transform.position;
                // A tap count is read only from an extra last word: three words for coordinates,
                // two for a name. "tap Btn 2" gives 2 taps; "tap 5 6" gives 1.
                int taps = rest.Length > (numeric ? 2 : 1) ? int.Parse(rest.Last()) : 1;
                for (int i = 0; i < taps; i++)
                {
                    // Each tap is a Began frame and then an Ended frame at the same point, so a
                    // double tap takes four frames.
                    Input.SetTouches(new Touch { position = point, phase = TouchPhase.Began }); Frames(1);
                    Input.SetTouches(new Touch { position = point, phase = TouchPhase.Ended }); Frames(1);
                }
                // The command always ends 12 frames (0.4 s) after the last lift; a double tap
                // therefore takes 4 + 12 = 16 frames in all.
                Frames(12);
                break;
            case "drag":
                // args[2] holds "DX DY"; a missing DY throws, and the error is printed.
                var parts = args[2].Split(' ');
                var target = Find(args[1]);
                Drag(target, new[] { (Vector2)target.transform.position },
                    new[] { new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture)) });
                break;
            case "pinch":
                var pinched = Find(args[1]);
                var centre = (Vector2)pinched.transform.position;
                // The two fingers start 100 units left and right of the centre, 200 apart.
                var half = new Vector2(100, 0);
                // Each finger moves outward by half times (factor - 1). With factor 2 each moves
                // 100 out, so their gap goes from 200 to 400; with factor 0.5 each moves 50 in,
                // and the gap goes from 200 to 100.
                var spread = half * (float.Parse(args[2], CultureInfo.InvariantCulture) - 1);
                Drag(pinched, new[] { centre - half, centre + half }, new[] { -spread, spread });
                break;
            default: throw new Exception("unknown command " + args[0]);
        }
    }

    /// <summary>Fingers that start at the points and each move by its distance over five frames,
    /// then lift one after the other. Each finger's drag events reach the object's handlers, as the
    /// event system sends them for every touch.</summary>
    static void Drag(GameObject target, Vector2[] starts, Vector2[] moves)
    {
        // Each finger keeps one PointerEventData for the whole gesture, and every handler of the
        // target receives that same object.
        var fingers = starts.Select(s => new PointerEventData { position = s }).ToArray();
        Input.SetTouches(starts.Select(s => new Touch { position = s, phase = TouchPhase.Began }).ToArray());
        // Only handlers on the target itself are called, once per finger, before any frame has run
        // after the Began touches.
        foreach (var finger in fingers) foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(finger);
        for (int i = 0; i < 5; i++)
        {
            // Each step moves a finger by a fifth of its distance. A move of 100 becomes 20 per
            // step and adds up to the full 100 after five steps.
            for (int k = 0; k < fingers.Length; k++) { fingers[k].delta = moves[k] / 5; fingers[k].position += fingers[k].delta; }
            // Every moving finger is reported as Moved with its step as deltaPosition, so code
            // that reads Input sees the same motion the handlers get.
            Input.SetTouches(fingers.Select(f => new Touch { position = f.position, deltaPosition = f.delta, phase = TouchPhase.Moved }).ToArray());
            foreach (var finger in fingers) foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(finger);
            Frames(1);
        }
        // Fingers lift one per frame. At step k the touches are fingers k onward: the first is
        // Ended, the rest Stationary, and fingers already lifted are absent. For two fingers this
        // gives [f0 Ended, f1 Stationary] and then [f1 Ended]. A drag thus takes 5 plus the finger
        // count frames.
        for (int k = 0; k < fingers.Length; k++)
        {
            Input.SetTouches(fingers.Skip(k).Select((f, j) => new Touch { position = f.position, phase = j == 0 ? TouchPhase.Ended : TouchPhase.Stationary }).ToArray());
            foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(fingers[k]);
            Frames(1);
        }
    }

    /// <summary>The open windows, bottom first.</summary>
    static List<UIWindowBase> Windows() =>
        UIManager.UILayerManager.UICameraList[0].m_root.Cast<Transform>().Select(t => t.GetComponent<UIWindowBase>())
            .Where(w => w != null && w.gameObject.activeSelf).ToList();

    /// <summary>The object in the topmost window that has it, if a real tap could reach it.</summary>
    static GameObject Find(string path)
    {
        var go = FindAny(path);
        // An object that FindAny could only find inactive is refused here with its own message.
        if (!go.activeInHierarchy) throw new Exception(path + " is not active");
        // The walk covers the object and every ancestor up to the root.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts) throw new Exception(path + " is under a CanvasGroup that blocks no raycasts");
        }
        // All transforms of the open windows, bottom window first and each in hierarchy order. An
        // object later in this list is drawn over earlier ones.
        var order = Windows().SelectMany(w => w.GetComponentsInChildren<Transform>()).ToList();
        // A blocker is any later object, other than an ancestor, with a raycast filter whose
        // rectangle contains the target's position and that accepts that point. The null camera
        // treats the position as a screen point.
        var blocker = order.Skip(order.IndexOf(go.transform) + 1).Where(t => !go.transform.IsChildOf(t))
            .SelectMany(t => t.gameObject.GetComponents<ICanvasRaycastFilter>())
            .FirstOrDefault(f => RectTransformUtility.RectangleContainsScreenPoint(((Component)f).transform, go.transform.position, null)
                                 && f.IsRaycastLocationValid(go.transform.position, null));
        if (blocker != null) throw new Exception(path + " is covered by " + ((Component)blocker).name);
        return go;
    }

    static GameObject FindAny(string path)
    {
        // This keeps the first inactive match, from the topmost window that had one, so that Find
        // can report "not active" rather than "no open window has".
        GameObject inactive = null;
        // Windows are searched topmost first; the first active match wins.
        foreach (var window in Enumerable.Reverse(Windows()))
        {
            var found = Search(window.transform, path.Split('/'));
            var live = found.FirstOrDefault(g => g.activeInHierarchy);
            if (live != null) return live;
            inactive ??= found.FirstOrDefault();
        }
        return inactive ?? throw new Exception("no open window has " + path);
    }

    static IEnumerable<GameObject> Search(Transform from, string[] names)
    {
        // The search is breadth first from the children of the start, so the start itself never
        // matches and shallower matches come first.
        var queue = new Queue<Transform>(from.Cast<Transform>());
        while (queue.Count > 0)
        {
            var t = queue.Dequeue();
            if (t.name == names[0])
            {
                // Later path segments are searched at any depth below the match, not just among
                // its direct children. In "LevelCard2/Btn_State3", Btn_State3 may sit several
                // levels under LevelCard2.
                if (names.Length == 1) yield return t.gameObject;
                else foreach (var g in Search(t, names.Skip(1).ToArray())) yield return g;
            }
            // Children are queued even after a match, so a same-named object nested below is found
            // as well.
            foreach (Transform c in t) queue.Enqueue(c);
        }
    }

    /// <summary>Each open window, bottom first, and the active objects on the UI root outside any window.</summary>
    static void Show()
    {
        // Children of the first UI camera's root are listed in sibling order, bottom first.
        foreach (Transform t in UIManager.UILayerManager.UICameraList[0].m_root)
        {
            if (!t.gameObject.activeSelf) continue;
            // An active object that is not a window is printed with its whole tree at depth 0,
            // with no heading.
            if (t.GetComponent<UIWindowBase>() == null) { Print(t, 0); continue; }
            // A window gets a heading; the window object itself is not printed as a node, only its
            // children at depth 1.
            Console.WriteLine("== " + t.name);
            foreach (Transform c in t) Print(c, 1);
        }
    }

    static void Print(Transform c, int depth)
    {
        // An inactive object hides its whole subtree, whatever its children's own state.
        if (!c.gameObject.activeSelf) return;
        var bits = new List<string>();
        if (c.GetComponent<Button>() != null) bits.Add("[button]");
        if (c.GetComponent<Text>() is Text text) bits.Add("\"" + text.text + "\"");
        if (c.GetComponent<TMP_Text>() is TMP_Text tmp) bits.Add("\"" + tmp.text + "\"");
        if (c.GetComponent<Toggle>() is Toggle toggle) bits.Add(toggle.isOn ? "[on]" : "[off]");
        // A slider value is shown with two decimals, e.g. [0.50].
        if (c.GetComponent<Slider>() is Slider slider) bits.Add($"[{slider.value:0.00}]");
        if (c.GetComponent<InputField>() is InputField input) bits.Add("[" + input.text + "]");
        // An Image is listed only when it has a sprite, and then by the sprite's name.
        if (c.GetComponent<Image>() is Image image && image.sprite != null) bits.Add("<" + image.sprite.name + ">");
        // The indent is two spaces per level, so a depth 2 button prints as "    Btn [button]".
        Console.WriteLine(new string(' ', depth * 2) + c.name + (bits.Count > 0 ? " " + string.Join(" ", bits) : ""));
        foreach (Transform child in c) Print(child, depth + 1);
    }
}
