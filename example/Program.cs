// The start: does the engine's part. It builds scene 0, runs the frame loop in game time and
// reads commands until the end of input; log lines (sounds, addresses, shares) print as they come.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Returned by Execute for an unknown word, a wrong word count or a number that fails to parse;
    /// Main also prints it once before reading input.
    /// </summary>
    public const string Usage = "commands: tap NAME [n] | swipe up|down|left|right | set NAME VALUE | wait SECONDS | show";

    /// <summary>Starts the game afresh with its data in the given folder and runs its first second.</summary>
    public static void Start(string dataPath)
    {
        // Set before Reset and Build, so every object created afterwards already sees the given
        // folder.
        Application.persistentDataPath = dataPath;
        EngineLoop.Reset();
        EngineLoop.sceneBuilder = SceneBuilder.Build;
        SceneBuilder.Build(0);
        // One second of frames runs before the first command, so start-up work in the new objects
        // has happened when input begins.
        EngineLoop.Run(1);
    }

    /// <summary>Runs one command line and gives what it prints.</summary>
    public static string Execute(string line)
    {
        // Splitting drops empty entries, so "tap  retryButton   2" still gives three words; a
        // blank line or one starting with # gives empty output, which Main does not print.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) { return ""; }
        try {
            switch (words[0]) {
                // The guard needs at least two words and ignores any after the third; without a
                // count, n is 1, and a count like "x" throws FormatException, which ends in Usage.
                case "tap" when words.Length >= 2: return Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                case "swipe" when words.Length == 2: return Swipe(words[1]);
                case "set" when words.Length == 3: return Set(words[1], words[2]);
                // Parsed with the invariant culture, so "0.5" means half a second whatever the
                // machine's locale; waiting prints nothing.
                case "wait" when words.Length == 2: EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return "";
                case "show": return Show();
            }
        } catch (FormatException) {
        }
        // Reached when no case matched or a parse threw FormatException inside the try.
        return Usage;
    }

    public static string Tap(string name, int n = 1)
    {
        // Picks the n-th visible button of that name in scene-tree order; SceneBuilder makes two
        // named retryButton, so "tap retryButton 2" reaches the second one that shows.
        var button = Visible<Button>(name, n);
        if (button == null) { return "no visible button " + name + (n > 1 ? " " + n : ""); }
        if (!button.interactable) { return name + " can't be tapped now"; }
        // Pointer down and up come before onClick, so components that react to the press see a
        // whole tap before the click listeners run.
        button.OnPointerDown(new PointerEventData());
        button.OnPointerUp(new PointerEventData());
        button.onClick.Invoke();
        EngineLoop.Run(1);
        return "";
    }

    public static string Swipe(string direction)
    {
        // Every direction has length 1, so each swipe moves the same distance.
        var moves = new Dictionary<string, Vector3> { { "up", Vector3.up }, { "down", Vector3.up * -1 }, { "left", new Vector3(-1, 0, 0) }, { "right", new Vector3(1, 0, 0) } };
        if (!moves.ContainsKey(direction)) { return Usage; }
        var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        // The distance is a quarter of the screen width even for vertical swipes; on 1080x1920 an
        // up swipe goes from (540, 960) to (540, 1230).
        var end = start + moves[direction] * (Screen.width / 4f);
        // Three frames of 1/60 s each: pressed at the start, pressed at the end, then released at
        // the end.
        foreach (var (pressed, at) in new[] { (true, start), (true, end), (false, end) }) {
            Input.Feed(pressed, at);
            EngineLoop.Frame(1f / 60f);
        }
        EngineLoop.Run(1);
        return "";
    }

    public static string Set(string name, string value)
    {
        // Only the first visible control of that name is used; a button found here falls to the
        // default case.
        var control = Visible<Selectable>(name, 1);
        switch (control) {
            case Slider slider: slider.value = float.Parse(value, CultureInfo.InvariantCulture); break;
            // Any value other than "on" or "true" turns the toggle off, so "yes" means off.
            case Toggle toggle: toggle.isOn = value == "on" || value == "true"; break;
            // The value is an option index; with SceneBuilder's language list, 3 selects Español.
            case Dropdown dropdown: dropdown.value = int.Parse(value); break;
            default: return "no visible slider, toggle or dropdown " + name;
        }
        EngineLoop.Run(1);
        return "";
    }

    /// <summary>An object shows when it is active and no canvas on it or above it is disabled.</summary>
    public static bool Shows(GameObject go)
    {
        // False under any inactive ancestor as well, so templates under the inactive Prefabs
        // object never show.
        if (!go.activeInHierarchy) { return false; }
        // Walks the object itself and every ancestor, because panels are hidden by disabling their
        // Canvas rather than by deactivating them.
        for (var t = go.transform; t != null; t = t.parent) {
            var canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) { return false; }
        }
        return true;
    }

    // Components of active objects, in the order of the scene's tree.
    static IEnumerable<T> InScene<T>() => EngineLoop.Objects.Where(o => o.transform.parent == null).SelectMany(o => o.GetComponentsInChildren<T>());

    static T Visible<T>(string name, int n) where T : Component =>
        InScene<T>().Where(c => c.name == name && Shows(c.gameObject)).Skip(n - 1).FirstOrDefault();

    /// <summary>The visible texts, buttons, values and gauges under each shown canvas, and the animators' last moves.</summary>
    public static string Show()
    {
        var text = new StringBuilder($"screen {Screen.width}x{Screen.height} at {Screen.dpi} dpi\n");
        // Holds the last heading printed, so a canvas name prints once for each run of consecutive
        // lines under it and again if the tree returns to it later.
        string panel = null;
        foreach (var go in InScene<Transform>().Select(t => t.gameObject)) {
            var line = Describe(go);
            // Describe runs first, so objects with none of the listed components, such as the road
            // or the player, are dropped before any canvas lookup.
            if (line == null || !Shows(go)) { continue; }
            // The nearest canvas on the object or above it, so inner canvases such as a cover get
            // their own heading.
            var owner = go.GetComponentInParent<Canvas>().name;
            if (owner != panel) { text.Append(owner).Append(":\n"); }
            panel = owner;
            text.Append("  ").Append(line).Append('\n');
        }
        foreach (var animator in EngineLoop.Objects.Select(o => o.GetComponent<Animator>()).Where(a => a != null && a.triggers.Count > 0)) {
            // Interface objects have a RectTransform and get no position; world objects like the
            // UFO show theirs.
            var place = animator.transform is RectTransform ? "" : " at " + animator.transform.position;
            // Only the last three triggers are listed; with fewer than three, Skip gets zero or a
            // negative count and lists them all.
            text.Append($"{animator.name}{place}: {string.Join(", ", animator.triggers.Skip(animator.triggers.Count - 3))}\n");
        }
        return text.ToString();
    }

    static string Describe(GameObject go)
    {
        // The " (off)" suffix is only used in the button line.
        var off = go.GetComponent<Selectable>() is Selectable s && !s.interactable ? " (off)" : "";
        // The first kind that matches decides the line, so an object with both a Slider and a Text
        // reports as a slider.
        if (go.GetComponent<Button>() != null) { return $"[{go.name}]{off}"; }
        if (go.GetComponent<Slider>() is Slider slider) { return $"{go.name} = {slider.value.ToString(CultureInfo.InvariantCulture)}"; }
        if (go.GetComponent<Toggle>() is Toggle toggle) { return $"{go.name} = {(toggle.isOn ? "on" : "off")}"; }
        // Shows the index and its option text, e.g. "localizeDropdown = 2 Français".
        if (go.GetComponent<Dropdown>() is Dropdown dropdown) { return $"{go.name} = {dropdown.value} {dropdown.options[dropdown.value].text}"; }
        // Labels with empty text are skipped, and line breaks print as " / " to keep one line per
        // object.
        if (go.GetComponent<Text>() is Text label && label.text != "") { return $"{go.name}: {label.text.Replace("\n", " / ")}"; }
        // Only Filled images count as gauges; a fill of 0.5 prints as "0.50 full".
        if (go.GetComponent<Image>() is Image image && image.type == Image.Type.Filled) { return $"{go.name}: {image.fillAmount:0.00} full"; }
        return null;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument, if given, replaces the data folder; otherwise the current
        // persistentDataPath is kept.
        Host.Start(args.Length > 0 ? args[0] : Application.persistentDataPath);
        Console.WriteLine(Host.Usage);
        string line;
        // ReadLine gives null at the end of input, which ends the program.
        while ((line = Console.ReadLine()) != null) {
            // Each command is echoed with "> " so the transcript shows what produced each output.
            Console.WriteLine("> " + line);
            var output = Host.Execute(line);
            // Trailing newlines are trimmed because WriteLine adds its own.
            if (output != "") { Console.WriteLine(output.TrimEnd('\n')); }
        }
    }
}
