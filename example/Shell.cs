// The host's console (the engine's part, not the game's): it runs frames for each typed command
// and prints what changed on screen - texts, [button labels], bars and the animations played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Shell
{
    public const float Step = 0.01f;
    public const string Help = "commands: click NAME (or PANEL/NAME), key KEYCODE, wait SECONDS, look, quit\n";
    HashSet<string> shown = new HashSet<string>();

    /// <summary>Loads the first scene and shows it.</summary>
    public string Start()
    {
        SceneManager.LoadScene("Start");
        Frames(0.1f);
        return Screen(true);
    }

    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0].ToLowerInvariant())
        {
            case "click":
                GameObject g = Find(arg);
                if (g == null) return "nothing to click: " + arg + "\n";
                Host.Click(g);
                Frames(0.5f);
                return Screen(false);
            case "key":
                if (!Enum.TryParse(arg, true, out KeyCode key)) return "no such key: " + arg + "\n";
                Host.Press(key);
                Frames(0.5f);
                return Screen(false);
            case "wait":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return Help;
                Frames(seconds);
                return Screen(false);
            case "look":
                return Screen(true);
            case "quit":
                Host.QuitRequested = true;
                return string.Empty;
            default:
                return Help;
        }
    }

    static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Step) && !Host.QuitRequested; i++) Host.Frame(Step);
    }

    /// <summary>Active, and not inside a panel slid away from the middle.</summary>
    static bool OnScreen(Component c)
    {
        if (!c.gameObject.activeInHierarchy) return false;
        for (Transform t = c.transform; t != null; t = t.parent)
            if (Scenes.Slides.Contains(t) && (Math.Abs(t.position.x) >= 6 || Math.Abs(t.position.y) >= 6)) return false;
        return true;
    }

    static string LabelOf(Component c) => c.GetComponentInChildren<Text>()?.text ?? string.Empty;

    /// <summary>A button by name or by the text it shows (its start will do), else any object by name.</summary>
    static GameObject Find(string name)
    {
        string panel = name.Contains('/') ? name.Split('/')[0] : null;
        name = name.Substring(name.IndexOf('/') + 1);
        bool Same(string a) => string.Equals(a.Trim('*', ' '), name, StringComparison.OrdinalIgnoreCase);
        var buttons = Object.FindObjectsOfType<Button>().Where(b => OnScreen(b) && (panel == null || b.transform.parent.name == panel)).ToList();
        Button hit = buttons.FirstOrDefault(b => Same(b.name) || Same(LabelOf(b)))
            ?? buttons.FirstOrDefault(b => LabelOf(b).Trim('*', ' ').StartsWith(name, StringComparison.OrdinalIgnoreCase));
        if (hit != null) return hit.gameObject;
        return Object.FindObjectsOfType<Transform>().Where(t => OnScreen(t) && Same(t.name)).Select(t => t.gameObject).FirstOrDefault();
    }

    /// <summary>What is on screen, all of it or only what was not there at the last call.</summary>
    string Screen(bool all)
    {
        var now = new List<string>();
        foreach (Text t in Object.FindObjectsOfType<Text>().Where(t => OnScreen(t) && t.text.Trim().Length > 0))
            now.Add(t.transform.parent?.GetComponent<Button>() != null ? "[" + t.text + "]" : t.name + ": " + t.text.TrimEnd().Replace("\n", "\n    "));
        foreach (Image i in Object.FindObjectsOfType<Image>().Where(i => OnScreen(i) && i.name.EndsWith("Bar")))
            now.Add(i.name + ": " + Math.Round(i.fillAmount * 100) + "%");
        var sb = new StringBuilder();
        foreach (string line in now.Where(line => all || !shown.Contains(line))) sb.AppendLine(line);
        foreach (string s in Host.Shown) sb.AppendLine("* " + s);
        Host.Shown.Clear();
        shown = new HashSet<string>(now);
        return sb.ToString();
    }
}
